/*
 * Wraps a Unity Transform so vehicle code can read its pose and convert local points to world
 * space. The wrapped transform comes from the constructor or SetBaseTransform and can be replaced
 * at any time.
 */
using UnityEngine;
using VehicleDynamics.ComponentBasedModel;
using AGXUnity;

namespace VehicleDynamics.AGX
{
    public class VehicleTransformAGX : BaseVehicleComponent, IVehicleTransform, IComponent
    {
        #region private attributes

        private Transform _baseTransform = null;
        #endregion

        #region constructors

        public VehicleTransformAGX(Transform algoryxPhysicsRigidbody)
        {
            _baseTransform = algoryxPhysicsRigidbody;
        }

        public void SetBaseTransform(Transform t)
        {
            _baseTransform = t;
        }

        #endregion

        #region public methods

        public Vector3 Position { get { return _baseTransform.position; } }
        public Vector3 Forward { get
            {
                // Unity's bool conversion is false for an unassigned or destroyed transform; only
                // Forward checks this, while the other accessors dereference directly.
                if (_baseTransform)
                    return _baseTransform.forward;

                Debug.LogWarning("Trying to get the Forward of a VehicleTransformAGX that does not exist");
                return Vector3.zero;
            } }
        public Vector3 Up { get { return _baseTransform.up; } }
        public Quaternion Rotation { get { return _baseTransform.rotation; } }

        public Transform Transform { get
            {
                return _baseTransform;

            } }

        /// <summary>
        /// TransformPoint applies position, rotation and scale, so a local offset is scaled along
        /// with the object.
        /// </summary>
        public Vector3 LocalToWorld(Vector3 local)
        {

            return _baseTransform.TransformPoint(local);
        }

        #endregion
    }
}
