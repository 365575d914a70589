namespace TellaDor.HUD
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Graphics of the dump panel.
    /// </summary>
    public class HDES_EH5000_Dump : MonoBehaviour, IHComponentDescriptor
    {
        public Image HoistLightDumpNotFloating;
        public Image DumpUp;
    }
}
