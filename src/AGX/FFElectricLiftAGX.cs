/*
 * Drives the lift joint: each call checks the engine state, the sign of the command and how close
 * the joint is to its range limits. It then either runs the speed controller at an rpm-scaled
 * speed or calls LockElevator.
 */
using UnityEngine;
using AGXUnity;
using AGXUnity.Utils;

using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.Components;


namespace VehicleDynamics.AGX
{
    public class FFElectricLiftAGX : FFLiftAGX
    {
        protected override void setLifterSpeed()
        {
            // The joint counts as at a limit once it is within endOfRunThresholdMeters of it, so a
            // command pushing further toward that limit goes to the lock branch.
            bool endOfRunUp = (cons_lift.GetCurrentAngle(Constraint.ControllerType.Primary) > liftRangeController.Range.Max - endOfRunThresholdMeters);
            bool endOfRunDown = (cons_lift.GetCurrentAngle(Constraint.ControllerType.Primary) < liftRangeController.Range.Min + endOfRunThresholdMeters);

            // A zero command, or the engine being off, also goes to the lock branch.
            if (engineOn && ((NormalizedLifterSpeedCmd > 0f && !endOfRunUp) || (NormalizedLifterSpeedCmd < 0f && !endOfRunDown)))
            {
                liftLockController.Enable = false;
                liftSpeedController.Enable = true;
                liftSpeedController.LockAtZeroSpeed = false;

                // Speed grows with rpm relative to MinRpm but is clamped to between one and two
                // times speedLift; e.g. speedLift 0.2 at 1.5×MinRpm gives 0.3, and at 3×MinRpm
                // gives 0.4.
                float speedFactor = Mathf.Clamp((speedLift * _powerTrainAGX.Rpm()) / _powerTrainAGX.MinRpm, speedLift,  2f * speedLift);

                liftSpeedController.Speed =  NormalizedLifterSpeedCmd * speedFactor * HydraulicEffectiveness;
                liftSpeedController.ForceRange = new RangeReal(-4000f, maxForce);

                lifterActive = true;
            }
            else
            {
                LockElevator();
            }
        }
    }
}
