/*
 * Automatic gearbox positions, neutral at zero; also a dashboard bus value.
 */
namespace VehicleDynamics
{
    public enum GearboxAutomaticGear
    {
        N = 0,
        D,
        R
    }
}
