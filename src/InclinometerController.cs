/*
 * Measures the vehicle's longitudinal slope on every physics step from the ground contact points
 * of the wheels on the first and last axles, and reports roll and pitch from the body rotation. It
 * receives its service by injection and learns the vehicle from SetVehiclePhysics, which picks the
 * two wheel indices once. Until then, and while a respawn is in progress, slope and grade read
 * zero. Rolling and Pitching also record the largest absolute angle seen.
 */
using EdyCommonTools;
using UnityEngine;
using VehiclePhysics;
using Zenject;

namespace VehicleDynamics
{
    public class InclinometerController : MonoBehaviour, IInclinometer, IComponent, IVehiclePhysicsReliant
    {
        private IVehicleService _vehicleService;
        private bool _initialized = false;
        private VehiclePhysics.VehicleBase _vehicleBase;
        private int _wheelIndexFront;
        private int _wheelIndexRear;
        /// <summary>
        /// True between the service's spawn-start and spawn-completed events, and zeroes the
        /// readings during that time.
        /// </summary>
        private bool _isRespawnVehicle;
        
        public float Slope { get; private set; }
        public float Grade { get; private set; }
        public float MaxRolling { get; private set; }
        public float MaxPitching { get; private set; }
        public bool IsInclinometerEnabled { get; private set; }

        [Inject]
        private void Inject(IVehicleService vehicleService)
        {
            _vehicleService = vehicleService;
            // The spawn handlers are attached only from the vehicle-ready callback.
            _vehicleService.SubscribeVehicleReady(OnVehicleReady);
        }

        private void OnVehicleReady()
        {
            _vehicleService.OnStartSpawn += OnStartSpawn;
            _vehicleService.OnCompletedSpawn += OnCompletedSpawn;
        }
        
        private void OnStartSpawn()
        {
            _isRespawnVehicle = true;
        }
        
        private void OnCompletedSpawn()
        {
            _isRespawnVehicle = false;
        }
        
        public void SetVehiclePhysics(VehicleBase vehiclebase)
        {
            _vehicleBase = vehiclebase;
            _wheelIndexFront = GetWheelIndex(0);
            // Axle 0 and the last axle give the front and rear wheels. Either index is -1 when no
            // usable wheel is found.
            _wheelIndexRear = GetWheelIndex(_vehicleBase.GetAxleCount() - 1);
            _initialized = true;
        }

        public void ApplyParsedSettings(bool parsedSettingsInclinometer)
        {
            IsInclinometerEnabled = parsedSettingsInclinometer;
        }

        /// <summary>
        /// Prefers the axle's default-position wheel and falls back to its right wheel. Returns -1
        /// when neither index is valid with a non-null state.
        /// </summary>
        private int GetWheelIndex(int axle)
        {
            int index = _vehicleBase.GetWheelIndex(axle, VehicleBase.WheelPos.Default);
            if (index >= 0 && _vehicleBase.wheelState[index] != null)
                return index;

            index = _vehicleBase.GetWheelIndex(axle, VehicleBase.WheelPos.Right);
            if (index < 0 || _vehicleBase.wheelState[index] == null)
                return -1;
            return index;
        }

        private void FixedUpdate()
        {
            if ((!_initialized) || (_vehicleBase.wheelState == null) || (_vehicleBase.wheelState.Length == 0) || _isRespawnVehicle)
            {
                Slope = 0;
                Grade = 0;
                return;
            }

            Vector3 wheelPositionFront = _vehicleBase.wheelState[_wheelIndexFront].hit.point;
            Vector3 wheelPositionRear = _vehicleBase.wheelState[_wheelIndexRear].hit.point;

            // Both contact points are projected onto the plane through the vehicle's position
            // whose normal is its right axis. This removes sideways offset, so rolling does not
            // change the measured slope.
            wheelPositionFront = MathUtility.ClosestPointOnPlane(_vehicleBase.cachedTransform.position, _vehicleBase.cachedTransform.right,
                wheelPositionFront);
            wheelPositionRear = MathUtility.ClosestPointOnPlane(_vehicleBase.cachedTransform.position, _vehicleBase.cachedTransform.right,
                wheelPositionRear);
            // Slope is 90 minus the angle between the rear-to-front line and world up, so it is
            // positive when the front is higher. Grade is the tangent of the slope as a
            // percentage, clamped to ±60; a slope of 5.71 degrees gives about 10%.
            Slope = 90f - Vector3.Angle(wheelPositionFront - wheelPositionRear, Vector3.up);
            Grade = Mathf.Clamp(Mathf.Tan(Slope * Mathf.Deg2Rad) * 100f, -60, 60);
        }

        public float Rolling
        {
            get
            {
                // Euler angles run from 0 to 360, so values above 180 are shifted into the -180 to
                // 180 range before the absolute value is compared with the maximum. The returned
                // roll has its sign flipped.
                float correctedAngle = _vehicleBase.transform.rotation.eulerAngles.z;
                if (correctedAngle > 180) correctedAngle -= 360;

                float angleWithoutSign = correctedAngle;
                if (angleWithoutSign < 0) angleWithoutSign = angleWithoutSign * -1;

                if (angleWithoutSign > MaxRolling)
                {
                    MaxRolling = angleWithoutSign;
                }

                if (MaxRolling > 180) MaxRolling = 180;

                return -1f * correctedAngle;
            }
        }

        public float Pitching
        {
            get
            {
                // Uses the same mapping as Rolling on the x angle. MaxPitching is updated only
                // when this property is read, so it reflects only the moments when it was read.
                float correctedAngle = _vehicleBase.transform.rotation.eulerAngles.x;
                if (correctedAngle > 180) correctedAngle = correctedAngle - 360;

                float angleWithoutSign = correctedAngle;
                if (angleWithoutSign < 0) angleWithoutSign = angleWithoutSign * -1;
                if (angleWithoutSign > MaxPitching)
                {
                    MaxPitching = angleWithoutSign;
                }

                if (MaxPitching > 180) MaxPitching = 180;

                return -1f * correctedAngle;
            }
        }
    }
}
