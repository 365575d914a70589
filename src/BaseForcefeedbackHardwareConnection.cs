// Plain stand-in for the link to the motion-platform hardware, which is not part of this
// program: it only holds what the vehicle sets on it.
using UnityEngine;

namespace VehicleDynamics
{
    public class BaseForcefeedbackHardwareConnection : MonoBehaviour
    {
        public bool InvertPitch { get; set; }
    }
}
