// Plain stand-in for the vehicle-physics package (VehiclePhysics): the two-wheel vehicle; it only stores its settings.
namespace VehiclePhysics
{
    public class VPTwoWheelController : VehicleBase
    {
        public bool forceKeepVertical = true;
        public float equilibriumFactor = 1f;
        public bool autoEquilibrium = true;
        public float maxSteerAngle = 30f;
    }
}
