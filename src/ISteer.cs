namespace VehicleDynamics
{
    /// <summary>
    /// Steers the vehicle's wheels from a normalized command.
    /// </summary>
    public interface ISteer
    {
    }
}
