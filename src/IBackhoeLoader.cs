namespace VehicleDynamics
{
    /// <summary>
    /// A vehicle with a loader arm at the front and an excavator at the back.
    /// </summary>
    public interface IBackhoeLoader
    {
    }
}
