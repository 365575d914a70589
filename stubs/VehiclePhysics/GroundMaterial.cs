// Plain stand-in for the vehicle-physics package (VehiclePhysics): a ground material; it carries nothing here.
namespace VehiclePhysics
{
    public class GroundMaterial
    {
    }
}
