/*
 * Variant of the speed-hold control in which the speed buttons act only on the combined mode.
 * While preselected, a standing vehicle has its target raised or lowered by 1, and a vehicle
 * moving faster than 0.2 engages Both at the current target. Once Both is engaged, each press
 * steps the target by 1. Every other active mode, including the separate cruise and retarder
 * modes, passes through the switch unchanged, and the closing clamp keeps the target at or above
 * 0.
 */
using UnityEngine;

namespace VehicleDynamics
{
public class AutoSpeedModeCAT798 : AutoSpeedMode
{
    //acceleration
    public override void SetAccel()
    {
        switch (ActiveAutoSpeedMode)
        {
           
            case PreselectionAutoSpeedMode.Both:
                ModifySpeed(TargetSpeed + 1);
                break;

            // Engaging uses the existing target without the step, so a target of 12 engages at 12.
            case PreselectionAutoSpeedMode.BothPreselected:
                if (VPvehicle.speed > 0.2f)
                {
                    SetMode(PreselectionAutoSpeedMode.Both);
                    ModifySpeed(TargetSpeed);
                }
                else
                {
                    TargetSpeed += 1;
                }
                break;
            
            case PreselectionAutoSpeedMode.Off:
                break;
        }
        TargetSpeed = Mathf.Clamp(TargetSpeed, 0, float.PositiveInfinity);
    }
    //deceleration
    public override void ResDecel()
    {
        switch (ActiveAutoSpeedMode)
        {

            case PreselectionAutoSpeedMode.Both:
                ModifySpeed(TargetSpeed - 1);
                break;

            case PreselectionAutoSpeedMode.BothPreselected:
                if (VPvehicle.speed > 0.2f)
                {
                    SetMode(PreselectionAutoSpeedMode.Both);
                    ModifySpeed(TargetSpeed);
                }
                else
                {
                    TargetSpeed -= 1;
                }
                break;

            case PreselectionAutoSpeedMode.Off:
                break;
        }
        TargetSpeed  = Mathf.Clamp(TargetSpeed, 0, float.PositiveInfinity);
    }

}
}
