namespace TellaDor.HUD
{
    using UnityEngine;

    /// <summary>
    /// The dashboard: owns the bus and starts every panel under it.
    /// </summary>
    public class HScreen : MonoBehaviour, IHScreen
    {
        public DataBus DataBus { get; } = new DataBus();

        private void Start()
        {
            foreach (GenericPanelHandler panel in GetComponentsInChildren<GenericPanelHandler>())
            {
                panel.InitializeComponent(this, panel.GetComponent<IHComponentDescriptor>());
            }
        }
    }
}
