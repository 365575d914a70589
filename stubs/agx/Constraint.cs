// Plain stand-in for the physics plug-in (agx): the native side of AGXUnity.Constraint.
namespace agx
{
    public class Constraint
    {
        private readonly AGXUnity.Constraint _owner;
        private bool _computeForces;

        internal Constraint(AGXUnity.Constraint owner)
        {
            _owner = owner;
        }

        public void setEnableComputeForces(bool enable)
        {
            _computeForces = enable;
        }

        /// <summary>Gives the owner's LastForce while force computation is on, else returns false.</summary>
        public bool getLastForce(uint index, ref Vec3 force, ref Vec3 torque)
        {
            if (!_computeForces)
                return false;

            force = _owner.LastForce;
            torque = new Vec3();
            return true;
        }
    }
}
