/*
 * Adapts an AGX wheel rigid body to IWheelState. A few members are read live from the body on each
 * access, while the rest are plain stored properties that other code fills in.
 */
using UnityEngine;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.Components;
using VehiclePhysics;
using AGXUnity;

namespace VehicleDynamics.AGX
{
    public class WheelStateAGX : IWheelState
    {
        private RigidBody wheelRigidBody;

        public WheelStateAGX(RigidBody wheelRigidBody)
        {
            this.wheelRigidBody = wheelRigidBody;
        }

        public bool Steerable { get; set; }

        /// <summary>
        /// Reads the y Euler angle of the native body's local rotation; the setter discards its
        /// value, so assigning steerAngle has no effect.
        /// </summary>
        public float steerAngle { get 
            {
               return (float)wheelRigidBody.Native.getLocalRotation().getAsEulerAngles().y;
            } set {  } }
        /// <summary>
        /// Same rotation as steerAngle, using the x Euler angle instead.
        /// </summary>
        public float angularPosition { get { return (float)wheelRigidBody.Native.getLocalRotation().getAsEulerAngles().x; } }
        public bool grounded { get; set; }
        public WheelHit hit { get; set; }
        public GroundMaterial groundMaterial { get; set; }
        public float contactDepth { get; set; }
        public float suspensionCompression { get; set; }
        public float downforce { get; set; }
        public float weightRatio { get; set; }
        public float contactAngle { get; set; }
        public float contactSpeed { get; set; }
        public float damperForce { get; set; }
        public float lastContactDepth { get; set; }
        /// <summary>
        /// Live linear velocity of the body; writes are ignored.
        /// </summary>
        public Vector3 wheelVelocity { get { return wheelRigidBody.LinearVelocity; } set { } }
        public Vector3 surfaceForce { get; set; }
        public Vector2 localWheelVelocity { get; set; }
        public Vector2 localSurfaceForce { get; set; }
        public Vector2 externalTireForce { get; set; }
        /// <summary>
        /// Magnitude of the whole angular velocity vector, so it is never negative and includes
        /// spin about any axis, not only the axle; writes are ignored.
        /// </summary>
        public float angularVelocity { get { return wheelRigidBody.AngularVelocity.magnitude; } set {  } }
        public Vector2 tireForce { get; set; }
        public float reactionTorque { get; set; }
        public Vector2 tireSlip { get; set; }
        public float combinedTireSlip { get; set; }
        public Vector2 lastTireForce { get; set; }
        public float driveTorque { get; set; }
        public float brakeTorque { get; set; }
        /// <summary>
        /// Uses the rigid body's name.
        /// </summary>
        public string wheelColName { get { return this.wheelRigidBody.name; } }
        public float normalizedload { get; set; }
    }

}
