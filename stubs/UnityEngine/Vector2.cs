// Plain stand-in for the game engine (UnityEngine): a 2D vector.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;
    }
}
