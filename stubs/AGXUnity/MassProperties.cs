// Plain stand-in for the physics plug-in (AGXUnity): the mass settings of a RigidBody.
namespace AGXUnity
{
    public class MassProperties
    {
        public MassValue Mass { get; } = new MassValue();
    }
}
