using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// A place on a bucket that carries the cargo manager, with that bucket's cargo settings.
    /// </summary>
    public class CargoAnchorSwitcher : MonoBehaviour
    {
        public CargoSettings settings;

        public void Anchor(CargoManager cargoManager)
        {
            cargoManager.transform.parent = transform;
        }

        /// <summary>
        /// Lets the cargo manager go only when it is held by this anchor.
        /// </summary>
        public void Release(CargoManager cargoManager)
        {
            if (cargoManager.transform.parent == transform)
                cargoManager.transform.parent = null;
        }
    }
}
