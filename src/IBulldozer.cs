namespace VehicleDynamics
{
    /// <summary>
    /// A bulldozer's own controls.
    /// </summary>
    public interface IBulldozer
    {
    }
}
