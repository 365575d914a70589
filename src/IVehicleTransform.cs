namespace VehicleDynamics
{
    /// <summary>
    /// Gives the pose of the vehicle's body.
    /// </summary>
    public interface IVehicleTransform
    {
    }
}
