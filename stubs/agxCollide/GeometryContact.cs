// Plain stand-in for the physics plug-in (agxCollide): a contact between two geometries; it carries nothing here.
namespace agxCollide
{
    public class GeometryContact
    {
    }
}
