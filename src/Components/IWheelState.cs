namespace VehicleDynamics.Components
{
    /// <summary>
    /// The live state of one wheel.
    /// </summary>
    public interface IWheelState
    {
    }
}
