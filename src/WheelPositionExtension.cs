/*
 * Converts the local WheelPosition to the physics library's WheelPos by numeric cast, so the two
 * enums' member values must stay aligned.
 */
using VehiclePhysics;

namespace VehicleDynamics
{
    public static class WheelPositionExtension
    {
        public static VehicleBase.WheelPos Translate2VehicleBaseWheelPos(this WheelPosition me)
        {
            return (VehicleBase.WheelPos)me;
        }
    }
}
