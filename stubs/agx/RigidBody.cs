// Plain stand-in for the physics plug-in (agx): the native side of AGXUnity.RigidBody.
namespace agx
{
    public class RigidBody
    {
        private readonly AGXUnity.RigidBody _owner;

        internal RigidBody(AGXUnity.RigidBody owner)
        {
            _owner = owner;
        }

        /// <summary>The owner's transform.localRotation.</summary>
        public Quat getLocalRotation()
        {
            UnityEngine.Quaternion q = _owner.transform.localRotation;
            return new Quat(q.x, q.y, q.z, q.w);
        }
    }
}
