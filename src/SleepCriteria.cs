namespace VehicleDynamics
{
    /// <summary>
    /// Same members in the same order as VehicleBase.VehicleSleepCriteria, which is cast to it.
    /// </summary>
    public enum SleepCriteria
    {
        Relaxed,
        Normal,
        Strict
    }
}
