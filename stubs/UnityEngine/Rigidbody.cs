// Plain stand-in for the game engine (UnityEngine): a physics body. It does not simulate; it
// keeps the last torque applied so the host can read it.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints { get; set; }
        public float angularDrag { get; set; }

        /// <summary>
        /// Stand-in output: the torque of the last AddRelativeTorque call.
        /// </summary>
        public Vector3 LastRelativeTorque { get; private set; }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            LastRelativeTorque = torque;
        }
    }
}
