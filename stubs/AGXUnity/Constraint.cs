// Plain stand-in for the physics plug-in (AGXUnity): a joint that reports the position, speed and force fed to it.
using UnityEngine;

namespace AGXUnity
{
    public class Constraint : MonoBehaviour
    {
        public enum ControllerType
        {
            Primary,
            Rotational,
            Translational
        }

        public Constraint()
        {
            Native = new agx.Constraint(this);
        }

        /// <summary>Stand-in input: the joint's current position (angle in radians or travel).</summary>
        public float CurrentAngle { get; set; }

        /// <summary>Stand-in input: the joint's current speed.</summary>
        public float CurrentSpeed { get; set; }

        /// <summary>Stand-in input: the force that Native.getLastForce reports.</summary>
        public agx.Vec3 LastForce { get; set; }

        public agx.Constraint Native { get; }

        /// <summary>The controller component on this constraint's own GameObject.</summary>
        public T GetController<T>()
        {
            return GetComponent<T>();
        }

        public float GetCurrentAngle()
        {
            return CurrentAngle;
        }

        public float GetCurrentAngle(ControllerType type)
        {
            return CurrentAngle;
        }

        public float GetCurrentSpeed()
        {
            return CurrentSpeed;
        }
    }
}
