// Plain stand-in for the game engine's UI (UnityEngine.UI): a picture.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
    }
}
