namespace TellaDor.HUD
{
    /// <summary>
    /// Marks the component that holds a panel's graphics.
    /// </summary>
    public interface IHComponentDescriptor
    {
    }
}
