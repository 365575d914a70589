/*
 * Steers a single wheel by writing a target angle to the lock controller on one steering
 * constraint. The angle is computed from a normalized steer value, a turn factor and a maximum
 * angle. Init must run before OnUpdate or ToString, because both use the controller it fetches.
 */
using VehicleDynamics.ComponentBasedModel;
using AGXUnity;
using AGXUnity.Utils;
using System.Text;
using UnityEngine;
namespace VehicleDynamics.AGX
{    public class SteerSingleWheelAGX : BaseVehicleComponent, ISteer
    {
        #region Public attributes
        public float MaxTurnDegrees = 90.0f;  

        public float turnFactor = 1.0f;

        public Constraint constraintDirection; 

        public float NormalizedSteer { get; set; } // Angle to be set
        public float Effectiveness { get; set; }
        #endregion

        #region Private Attributes
        private StringBuilder _sb = new StringBuilder();
        private Constraint consAngleLeftWheel;
        private LockController wheelLockController;
        private float _appliedSteer = 0f;
        #endregion


        #region Public methods


        public override void Init()
        {

            //get the LockController from the steering constraint
            wheelLockController  = constraintDirection.GetComponent<LockController>();
            // Makes sure the controller is initialized before OnUpdate writes its Position.
            wheelLockController.GetInitialized<LockController>();

            Effectiveness = 1.0f;
        }
        public override void OnUpdate()
        {
            // Only an Effectiveness of exactly 1 updates the target; any other value leaves the
            // wheel at its last position.
            if (Effectiveness == 1.0f)
            {
                _appliedSteer = NormalizedSteer;

                if (_appliedSteer != 0) //rotation to either side
                {
                    // Example: steer -0.5 with turnFactor 1 and the default 90 degrees gives -0.5
                    // × 1.571 ≈ -0.785 rad; a turnFactor above 1 takes the target past
                    // MaxTurnDegrees.
                    wheelLockController.Position = _appliedSteer * turnFactor * (float)agx.agxSWIG.degreesToRadians(MaxTurnDegrees);
                }
                else //centered
                {
                    wheelLockController.Position = 0f;
                }
            }

        }
        #endregion

        #region Debug methods
        public override string ToString()
        {
            _sb.Clear();
            _sb.Append($"-- Steer Info ---\n");
            _sb.Append($"Normalized Steer: {NormalizedSteer:F3}\n");
            _sb.Append($"Effectiveness Steer: {Effectiveness:F3}\n");
            _sb.Append($"Applied Steer: {_appliedSteer:F3}\n");
            // Throws if Init has not run, since the controller is still unset.
            _sb.Append($"Wheel  -> Position [{wheelLockController.Position:F3}]\n");

            return _sb.ToString();
        }

        #endregion
    }
}
