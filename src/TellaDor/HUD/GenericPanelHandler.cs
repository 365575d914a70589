namespace TellaDor.HUD
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Base of the dashboard panels: joins the screen's bus and listens to the key and the engine.
    /// </summary>
    public abstract class GenericPanelHandler : MonoBehaviour
    {
        protected DataBus databus;

        protected bool Initialized { get; set; }

        /// <summary>
        /// Takes the screen's bus, subscribes, then sets the initial values.
        /// </summary>
        public virtual void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            databus = screen.DataBus;
            SubscribeToBus();
            SetInitialValues();
        }

        protected virtual void SubscribeToBus()
        {
            databus.SubscribeOnChangeValue(DataBusKey.IgnitionKey, OnIgnitionKey);
            databus.SubscribeOnChangeValue(DataBusKey.EngineRunning, OnEngineRunning);
        }

        protected virtual void UnsubscribeToBus()
        {
            databus.UnsubscribeOnChangeValue(DataBusKey.IgnitionKey, OnIgnitionKey);
            databus.UnsubscribeOnChangeValue(DataBusKey.EngineRunning, OnEngineRunning);
        }

        private void OnDestroy()
        {
            UnsubscribeToBus();
        }

        protected abstract void OnEngineRunning(DataBusObject dataBusObject);

        protected abstract void OnIgnitionKey(DataBusObject dataBusObject);

        protected abstract void DisplayIndicators(bool state);

        protected abstract void ForceDisplayIndicators(bool state);

        protected virtual void SetInitialValues()
        {
        }

        /// <summary>
        /// The stored value cast to T, or defaultValue when the key was never set. A stored enum
        /// comes back as int when T is int.
        /// </summary>
        protected T GetValue<T>(DataBusKey key, T defaultValue)
        {
            object value = databus.GetValue(key);
            return value == null ? defaultValue : (T)value;
        }

        /// <summary>
        /// Shows (alpha 1) or hides (alpha 0) the graphic, keeping its colour.
        /// </summary>
        protected void SetActive(Graphic graphic, bool state)
        {
            Color color = graphic.color;
            graphic.color = new Color(color.r, color.g, color.b, state ? 1f : 0f);
        }
    }
}
