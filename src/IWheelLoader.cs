/*
 * Switches the loader arm on or off; WheelLoader starts enabled.
 */
namespace VehicleDynamics
{
    public interface IWheelLoader
    {
        bool ArmEnabled { get; set; }
    }
}
