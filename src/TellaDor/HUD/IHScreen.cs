namespace TellaDor.HUD
{
    /// <summary>
    /// A dashboard screen; its panels share its bus.
    /// </summary>
    public interface IHScreen
    {
        DataBus DataBus { get; }
    }
}
