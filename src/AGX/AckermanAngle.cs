using System;
using UnityEngine;

namespace VehicleDynamics.AGX
{
    /// <summary>
    /// Steering limits of an axle under the Ackermann relation: the outer wheel turns less than
    /// the inner one, cot(outer) = cot(inner) + track / wheelbase.
    /// </summary>
    public class AckermanAngle : MonoBehaviour
    {
        public float wheelbase = 2f;
        public float trackWidth = 1f;
        public float maxRadIntWheel = 1f;

        public float maxRadExtWheel
        {
            get { return (float)Math.Atan(1.0 / (1.0 / Math.Tan(maxRadIntWheel) + trackWidth / wheelbase)); }
        }
    }
}
