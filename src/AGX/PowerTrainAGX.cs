using UnityEngine;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.AGX
{
    /// <summary>
    /// The engine as the mast sees it: while the power train is enabled, the revs run from
    /// MinRpm to MaxRpm with the throttle; otherwise it is off and the revs are 0.
    /// </summary>
    public class PowerTrainAGX : BaseVehicleComponent, IEngineExtended
    {
        public float MinRpm = 800f;
        public float MaxRpm = 2400f;

        public bool PowerTrainEnabled { get; set; } = true;
        public float NormalizedThrottle { get; set; }

        public bool IsWorking()
        {
            return PowerTrainEnabled;
        }

        public float Rpm()
        {
            return IsWorking() ? MinRpm + (MaxRpm - MinRpm) * Mathf.Clamp01(NormalizedThrottle) : 0f;
        }
    }
}
