// Plain stand-in for the vehicle-physics package (VehiclePhysics): a wheel's ground contact.
using UnityEngine;

namespace VehiclePhysics
{
    public class WheelHit
    {
        /// <summary>Stand-in input: the contact point in world space.</summary>
        public Vector3 point;
    }
}
