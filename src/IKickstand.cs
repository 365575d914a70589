namespace VehicleDynamics
{
    /// <summary>
    /// A motorcycle's kickstand.
    /// </summary>
    public interface IKickstand
    {
    }
}
