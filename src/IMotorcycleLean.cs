namespace VehicleDynamics
{
    /// <summary>
    /// Leans a motorcycle from the rider's inputs.
    /// </summary>
    public interface IMotorcycleLean
    {
    }
}
