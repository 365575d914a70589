namespace QuanevexCommon.VO
{
    /// <summary>
    /// What a fork collided with.
    /// </summary>
    public enum Tags
    {
        Ground,
        Pallet
    }
}
