// Plain stand-in for the game engine (UnityEngine): how a force is applied.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }
}
