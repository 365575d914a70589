using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics
{
    /// <summary>
    /// Holds the clutch that the power line reads: 1 engaged, 0 open.
    /// </summary>
    public class ClutchSystemAGX : BaseVehicleComponent, IClutch
    {
        public float NormalizedClutch { get; set; } = 1f;
    }
}
