// Plain stand-in for the game engine (UnityEngine): the game clock, advanced by EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static float fixedDeltaTime { get { return 0.02f; } }

        /// <summary>
        /// The stand-in runs fixed steps only, so a frame lasts one fixed step.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime; } }
    }
}
