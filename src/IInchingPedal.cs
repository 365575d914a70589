namespace VehicleDynamics
{
    /// <summary>
    /// The pedal that eases the clutch open for slow, precise moves.
    /// </summary>
    public interface IInchingPedal
    {
    }
}
