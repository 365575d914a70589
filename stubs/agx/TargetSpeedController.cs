// Plain stand-in for the physics plug-in (agx): the native side of AGXUnity.TargetSpeedController.
namespace agx
{
    public class TargetSpeedController
    {
        private readonly AGXUnity.TargetSpeedController _owner;

        internal TargetSpeedController(AGXUnity.TargetSpeedController owner)
        {
            _owner = owner;
        }

        /// <summary>The current speed of the Constraint on the same GameObject.</summary>
        public void getVelocity(ref double velocity)
        {
            velocity = _owner.GetComponent<AGXUnity.Constraint>().GetCurrentSpeed();
        }
    }
}
