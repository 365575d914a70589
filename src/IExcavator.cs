/*
 * Switches the excavator arm on or off; Excavator starts enabled.
 */
namespace VehicleDynamics
{
    public interface IExcavator
    {
        bool Enabled { get; set; }
    }
}
