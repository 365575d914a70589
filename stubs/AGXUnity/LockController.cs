// Plain stand-in for the physics plug-in (AGXUnity): the lock controller of a joint; it only stores what is set.
using UnityEngine;

namespace AGXUnity
{
    public class LockController : MonoBehaviour
    {
        public bool Enable { get; set; }

        public float Position { get; set; }
    }
}
