namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// Marks a part of the vehicle model.
    /// </summary>
    public interface IComponent
    {
    }
}
