namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// Hands the vehicle's components to each other while they inject their dependencies.
    /// </summary>
    public interface IContainer
    {
        T GetVehicleComponent<T>();
    }
}
