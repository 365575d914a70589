// Plain stand-in for the physics plug-in (AGXUnity): a body whose rotation comes from its transform and whose velocities are fed to it.
using UnityEngine;

namespace AGXUnity
{
    public class RigidBody : MonoBehaviour
    {
        public RigidBody()
        {
            Native = new agx.RigidBody(this);
        }

        /// <summary>Stand-in input.</summary>
        public Vector3 LinearVelocity { get; set; }

        /// <summary>Stand-in input.</summary>
        public Vector3 AngularVelocity { get; set; }

        public MassProperties MassProperties { get; } = new MassProperties();

        public agx.RigidBody Native { get; }
    }
}
