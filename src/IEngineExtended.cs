/*
 * Engine switch; while off, PowerTrainAGX reports not working and zero revs.
 */
namespace VehicleDynamics
{
    public interface IEngineExtended
    {
        bool PowerTrainEnabled { get; set; }
    }
}
