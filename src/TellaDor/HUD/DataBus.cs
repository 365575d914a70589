namespace TellaDor.HUD
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Stores the last value of each key and tells that key's subscribers when it changes.
    /// </summary>
    public class DataBus
    {
        private readonly Dictionary<DataBusKey, object> _values = new Dictionary<DataBusKey, object>();
        private readonly Dictionary<DataBusKey, Action<DataBusObject>> _subscribers = new Dictionary<DataBusKey, Action<DataBusObject>>();

        public void SubscribeOnChangeValue(DataBusKey key, Action<DataBusObject> onChange)
        {
            _subscribers[key] = _subscribers.GetValueOrDefault(key) + onChange;
        }

        public void UnsubscribeOnChangeValue(DataBusKey key, Action<DataBusObject> onChange)
        {
            _subscribers[key] = _subscribers.GetValueOrDefault(key) - onChange;
        }

        /// <summary>
        /// Subscribers are called only when the value differs (object.Equals) from the stored one.
        /// The first value of a key always counts as a change.
        /// </summary>
        public void SetValue(DataBusKey key, object value)
        {
            if (_values.TryGetValue(key, out object stored) && Equals(stored, value))
            {
                return;
            }

            _values[key] = value;
            _subscribers.GetValueOrDefault(key)?.Invoke(new DataBusObject(key, value));
        }

        /// <summary>
        /// The stored value, or null when the key was never set.
        /// </summary>
        public object GetValue(DataBusKey key)
        {
            return _values.GetValueOrDefault(key);
        }
    }
}
