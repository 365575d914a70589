using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// The cargo a bucket holds, carried under the anchor of the bucket in use.
    /// </summary>
    public class CargoManager : MonoBehaviour
    {
        public CargoSettings Settings { get; private set; }
        public float CargoMass { get; set; }

        public void Reconfigure(CargoSettings settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// Drops all the cargo at once.
        /// </summary>
        public void EmptySuddenly()
        {
            CargoMass = 0f;
        }
    }
}
