/*
 * Interior part whose Update Vehicle calls every fixed step, after all components.
 */
namespace VehicleDynamics
{
    public interface IAutoSpeedMode
    {
        void Update();
    }
}
