namespace VehicleDynamics
{
    /// <summary>
    /// Reads the vehicle's slope, grade, roll and pitch.
    /// </summary>
    public interface IInclinometer
    {
    }
}
