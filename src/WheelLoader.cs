namespace VehicleDynamics
{
    /// <summary>
    /// A loader arm; it works while enabled.
    /// </summary>
    public class WheelLoader : IWheelLoader
    {
        public bool ArmEnabled { get; set; } = true;
    }
}
