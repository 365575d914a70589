/*
 * On each update, sets the clutch to one minus the inching pedal value: a pedal of 0 gives 1, and
 * 0.25 gives 0.75. InjectDependencies must run before the first update.
 */
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics
{
    public class InchingPedal : BaseVehicleComponent, IInchingPedal
    {
        private ClutchSystemAGX _clutchSystem;

        public float InchingPedalValue { get; set; }
        
        public override void OnUpdate()
        {
            base.OnUpdate();
            _clutchSystem.NormalizedClutch = 1 - InchingPedalValue;
        }

        public override void InjectDependencies(IContainer container)
        {
            _clutchSystem = container.GetVehicleComponent<ClutchSystemAGX>();
        }
    }
}
