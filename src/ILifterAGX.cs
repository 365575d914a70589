namespace VehicleDynamics
{
    /// <summary>
    /// A lifting mast driven through physics-plug-in joints.
    /// </summary>
    public interface ILifterAGX : ILifter
    {
    }
}
