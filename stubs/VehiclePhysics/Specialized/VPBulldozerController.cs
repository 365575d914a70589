// Plain stand-in for the vehicle-physics package (VehiclePhysics.Specialized): the bulldozer.
namespace VehiclePhysics.Specialized
{
    public class VPBulldozerController : VehicleBase
    {
    }
}
