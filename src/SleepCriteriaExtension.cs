/*
 * Converts the physics library's sleep criteria enum to the local SleepCriteria by numeric cast,
 * so both enums must keep matching member values.
 */
using VehiclePhysics;

namespace VehicleDynamics
{
    public static class SleepCriteriaExtension
    {
        public static SleepCriteria Translate2SleepCriteria(this VehicleBase.VehicleSleepCriteria me)
        {
            return (SleepCriteria)me;
        }
    }
}
