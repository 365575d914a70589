namespace VehicleDynamics
{
    /// <summary>
    /// Same members in the same order as VehicleBase.WheelPos, which it is cast to.
    /// </summary>
    public enum WheelPosition
    {
        Default,
        Left,
        Right
    }
}
