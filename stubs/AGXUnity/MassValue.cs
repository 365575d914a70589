// Plain stand-in for the physics plug-in (AGXUnity): a mass given by the user.
namespace AGXUnity
{
    public class MassValue
    {
        public float UserValue { get; set; }
    }
}
