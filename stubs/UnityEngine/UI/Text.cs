// Plain stand-in for the game engine's UI (UnityEngine.UI): a text label.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text { get; set; }
    }
}
