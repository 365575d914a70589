namespace VehicleDynamics
{
    /// <summary>
    /// An excavator arm; it works while enabled.
    /// </summary>
    public class Excavator : IExcavator
    {
        public bool Enabled { get; set; } = true;
    }
}
