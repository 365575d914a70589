// Plain stand-in for the vehicle-physics package (VehiclePhysics.Specialized): the diesel-electric haul truck; it only stores its auto-speed settings.
namespace VehiclePhysics.Specialized
{
    public class VPDieselElectricController : VehicleBase
    {
        public enum AutoSpeedMode
        {
            Off,
            Cruise,
            Retarder,
            Both
        }

        public AutoSpeedMode autoSpeedMode;
        public float cruiseControlSpeedKph;
        public float autoRetarderSpeedKph;
    }
}
