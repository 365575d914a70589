/*
 * Parts handed the VehicleBase in Vehicle.Start, before any SetVehicle call.
 */
using VehiclePhysics;

namespace VehicleDynamics
{
    public interface IVehiclePhysicsReliant
    {
        void SetVehiclePhysics(VehicleBase vehiclebase);
    }
}
