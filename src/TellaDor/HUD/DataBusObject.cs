namespace TellaDor.HUD
{
    /// <summary>
    /// A bus value as handed to the subscribers of its key.
    /// </summary>
    public class DataBusObject
    {
        public DataBusObject(DataBusKey key, object value)
        {
            Key = key;
            Value = value;
        }

        public DataBusKey Key { get; }
        public object Value { get; }
    }
}
