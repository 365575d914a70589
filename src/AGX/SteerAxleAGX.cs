/*
 * Steers a two-wheel axle by setting the target angle of each wheel's lock controller from a
 * normalized steer value. Init must run first: it fetches both lock controllers and decides
 * whether Ackerman limits are used. OnUpdate then scales the command by per-wheel maximum radians,
 * so the wheel on the inside of the turn gets its own limit. ToString reads the same controllers
 * for debugging.
 */
using VehicleDynamics.ComponentBasedModel;
using AGXUnity;
using AGXUnity.Utils;
using System.Text;
using UnityEngine;
namespace VehicleDynamics.AGX
{
    public class SteerAxleAGX : BaseVehicleComponent, ISteer
    {
        #region Public attributes
        public float MaxTurnDegrees = 60.0f;  

        public Constraint angleLeftWheels; // Constraint between left wheel and Steer Axle
        public Constraint angleRightWheels; // Constraint between right wheel and Steer Axle

        public AckermanAngle ackerman;

        public float NormalizedSteer { get; set; } // Angle to be set
        public float Effectiveness { get; set; }
        #endregion

        #region Private Attributes
        private StringBuilder _sb = new StringBuilder();
        private Constraint consAngleRightWheel;
        private Constraint consAngleLeftWheel;
        private LockController leftWheelLockController;
        private LockController rightWheelLockController;
        private float _appliedSteer = 0f;

        //maximum radians of turn for the inside and external wheels
        private float maxRadIntWheel = 1f;
        /// <summary>
        /// Both limits are overwritten on every OnUpdate that passes the Effectiveness check, so
        /// these defaults of 1 rad only apply before then.
        /// </summary>
        private float maxRadExtWheel = 1f;

        /// <summary>
        /// Decided once in Init from whether ackerman is assigned at that point.
        /// </summary>
        private bool usesAckerman = false;
        #endregion
        #region Public methods


        public override void Init()
        {

            //get LockControllers from the constraints of the corresponding wheels maintaining them with the correct name
            consAngleLeftWheel = angleLeftWheels.GetComponent<Constraint>();
            leftWheelLockController = consAngleLeftWheel.GetComponent<LockController>();
            // GetInitialized makes sure the controller is set up before OnUpdate writes its
            // Position.
            leftWheelLockController.GetInitialized<LockController>();

            consAngleRightWheel = angleRightWheels.GetComponent<Constraint>();
            rightWheelLockController = consAngleRightWheel.GetComponent<LockController>();
            rightWheelLockController.GetInitialized<LockController>();

            //enable Ackerman
            if (ackerman != null)
                usesAckerman = true;

            // Starting at exactly 1 lets OnUpdate drive the wheels; any other value makes OnUpdate
            // skip, leaving the last set positions in place.
            Effectiveness = 1.0f;
        }

        public override void OnUpdate()
        {
            // Exact float comparison: an Effectiveness of 0.999 already freezes the wheels at
            // their last targets.
            if (Effectiveness == 1.0f)
            {
                _appliedSteer = NormalizedSteer;

                if (usesAckerman)
                {
                    maxRadIntWheel = ackerman.maxRadIntWheel;
                    maxRadExtWheel = ackerman.maxRadExtWheel;
                }
                else
                {
                    // Without Ackerman both wheels share one limit; with the default 60 degrees
                    // that is about 1.047 rad, so a steer of 0.5 sets both wheels to about 0.524
                    // rad.
                    maxRadIntWheel = (float)agx.agxSWIG.degreesToRadians(MaxTurnDegrees);
                    maxRadExtWheel = (float)agx.agxSWIG.degreesToRadians(MaxTurnDegrees);
                }

                // For a positive command the left wheel uses the inner-wheel limit and the right
                // wheel the outer one; the negative branch swaps them, and each position keeps the
                // sign of the command.
                if (_appliedSteer > 0) //rotation to positive side
                {
                    leftWheelLockController.Position = _appliedSteer * maxRadIntWheel;
                    rightWheelLockController.Position = _appliedSteer * maxRadExtWheel;
                }
                else if (_appliedSteer < 0) //rotation to negative side
                {
                    leftWheelLockController.Position = _appliedSteer * maxRadExtWheel;
                    rightWheelLockController.Position = _appliedSteer * maxRadIntWheel;
                }
                else
                {
                    leftWheelLockController.Position = 0f;
                    rightWheelLockController.Position = 0f;
                }

            }
        }
        #endregion

        #region Debug methods
        /// <summary>
        /// Needs Init to have run, since it reads both lock controllers; the shared builder is
        /// cleared and reused on each call.
        /// </summary>
        public override string ToString()
        {
            _sb.Clear();
            _sb.Append($"-- Steer Info ---\n");
            _sb.Append($"Normalized Steer: {NormalizedSteer:F3}\n");
            _sb.Append($"Effectiveness Steer: {Effectiveness:F3}\n");
            _sb.Append($"Applied Steer: {_appliedSteer:F3}\n");
            _sb.Append($"Left Wheel  -> Position [{leftWheelLockController.Position:F3}]\n");
            _sb.Append($"Right Wheel -> Position [{rightWheelLockController.Position:F3}]\n");

            return _sb.ToString();
        }

        #endregion
    }
}
