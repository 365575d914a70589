using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// A telescopic piece of the mast column, pushed out along its local up axis.
    /// </summary>
    public class ExtensibleArm : MonoBehaviour
    {
        private Vector3 _startPosition;

        private void Start()
        {
            _startPosition = transform.localPosition;
        }

        /// <summary>
        /// Places the arm this far along its local up axis from where it started.
        /// </summary>
        public float ArmLength
        {
            set { transform.localPosition = _startPosition + transform.localRotation * Vector3.up * value; }
        }
    }
}
