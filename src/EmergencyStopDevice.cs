/*
 * Holds a single settable Stopped flag, which the engine actuator reads to lock movement and cut
 * the powertrain.
 */
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics
{
    public class EmergencyStopDevice : BaseVehicleComponent, IEmergencyStop
    {

        public bool Stopped { get; set; }
    }
}
