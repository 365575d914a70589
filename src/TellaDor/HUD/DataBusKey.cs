namespace TellaDor.HUD
{
    /// <summary>
    /// Keys of the dashboard bus. The comment on each key names the type of its value.
    /// </summary>
    public enum DataBusKey
    {
        /// <summary>int; -1 means key off.</summary>
        IgnitionKey,
        /// <summary>bool</summary>
        EngineRunning,
        /// <summary>bool</summary>
        FloatingMode,
        /// <summary>VehicleDynamics.GearboxAutomaticGear</summary>
        AutomaticGear,
        /// <summary>float; 0 is the body down.</summary>
        DumpPosition,
        /// <summary>float</summary>
        Velocity,
        /// <summary>bool</summary>
        IsGearboxBlocked,
        /// <summary>bool; true while the lamp test runs.</summary>
        IndicatorsTest,
        /// <summary>VehicleDynamics.PreselectionAutoSpeedMode or int</summary>
        AutoSpeedMode,
        /// <summary>bool</summary>
        IsSpeedSetActive,
        /// <summary>float</summary>
        TargetSpeedInKmH,
        /// <summary>float</summary>
        BrakePedal
    }
}
