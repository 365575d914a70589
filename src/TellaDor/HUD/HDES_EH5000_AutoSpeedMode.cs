/*
 * Holds the auto-speed panel's lamps, icons and target-speed text; HScreen passes it to the panel
 * handler as IHComponentDescriptor.
 */
namespace TellaDor.HUD
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Graphics of the auto-speed panel.
    /// </summary>
    public class HDES_EH5000_AutoSpeedMode : MonoBehaviour, IHComponentDescriptor
    {
        public Image Off;
        public Image AutoCruise;
        public Image AutoRetard;
        public Image AutoCruisePreselected;
        public Image AutoRetardPreselected;
        public Image RetarderIcon;
        /// <summary>
        /// Holds any number of km/h icons; the example sets one.
        /// </summary>
        public Image[] KmPerHourIconsInPanel;
        public Text TargetSpeed;
    }
}
