namespace VehicleDynamics
{
    /// <summary>
    /// A lifting mast.
    /// </summary>
    public interface ILifter
    {
        /// <summary>
        /// Holds every joint where it is while set.
        /// </summary>
        void LockAnyMovement(bool islock);
    }
}
