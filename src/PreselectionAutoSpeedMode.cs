namespace VehicleDynamics
{
    /// <summary>
    /// The haul truck's auto-speed modes. The preselected ones keep a target ready while the
    /// physics auto speed stays off.
    /// </summary>
    public enum PreselectionAutoSpeedMode
    {
        Off = 0,
        Cruise,
        Retarder,
        Both,
        CruisePreselected,
        RetarderPreSelected,
        BothPreselected
    }
}
