// Plain stand-in for the game engine's UI (UnityEngine.UI): a drawn element with a colour.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
