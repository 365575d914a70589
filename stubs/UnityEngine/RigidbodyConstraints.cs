// Plain stand-in for the game engine (UnityEngine): the axes a body is frozen on.
namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationZ = 64
    }
}
