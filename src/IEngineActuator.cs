namespace VehicleDynamics
{
    /// <summary>
    /// Acts on the engine, clutch and lifter from the operator's safety devices.
    /// </summary>
    public interface IEngineActuator
    {
    }
}
