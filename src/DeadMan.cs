/*
 * Holds a single settable IsDead flag, which the engine actuator combines with the emergency stop.
 */
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics
{
    public class DeadMan : BaseVehicleComponent, IDeadMan
    {

        public bool IsDead { get; set; }

    }
}
