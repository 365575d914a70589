/*
 * Records the idle and decelerator control inputs and forwards them to the bulldozer controller's
 * data channel 0, id 1 and id 4 respectively, scaled by 10000 through Float2ODBII. The controller
 * is obtained with an as-cast, so a vehicle base of another type leaves it null and the setters
 * then throw.
 */
using VehiclePhysics;
using VehiclePhysics.Specialized;

namespace VehicleDynamics
{
    public class Bulldozer : IBulldozer, IVehiclePhysicsReliant
    {
        private VPBulldozerController bulldozerController;

        public void SetVehiclePhysics(VehicleBase vehiclebase)
        {
            bulldozerController = vehiclebase as VPBulldozerController;
        }

        public bool IsContraRotating { get; set; }
        public float IdleControlInput { get; private set; }
        public float DeceleratorControlInput { get; private set; }

        public void SetIdleControlInput(float input)
        {
            IdleControlInput = input;
            bulldozerController.data.Set(0, 1, Utils.Float2ODBII(input, 10000));
        }

        public void SetDeceleratorInput(float input)
        {
            DeceleratorControlInput = input;
            bulldozerController.data.Set(0, 4, Utils.Float2ODBII(input, 10000));
        }
    }
}
