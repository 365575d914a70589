// Plain stand-in for the physics plug-in (AGXUnity): the target-speed controller of a joint; it only stores what is set.
using UnityEngine;

namespace AGXUnity
{
    public class TargetSpeedController : MonoBehaviour
    {
        public TargetSpeedController()
        {
            Native = new agx.TargetSpeedController(this);
        }

        public bool Enable { get; set; }

        public float Speed { get; set; }

        public bool LockAtZeroSpeed { get; set; }

        public RangeReal ForceRange { get; set; }

        public agx.TargetSpeedController Native { get; }
    }
}
