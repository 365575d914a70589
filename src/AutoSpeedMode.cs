/*
 * Runs a two-stage speed-hold state machine on top of a diesel-electric vehicle controller. A
 * selector position is first recorded as a preselected mode, and the matching cruise, retarder or
 * combined mode is engaged on the controller only once the vehicle is moving. SetSwitch feeds the
 * selector position. SetAccel, ResDecel and SetSpeed step the target speed or engage the mode, and
 * ModifySpeed pushes the target into the controller's set-points. Update must run every frame so
 * the mode can fall back when brake inputs or controller data call for it. SetVehiclePhysics and
 * SetVehicle must both be called before anything else, because the controller and brakes are used
 * without null checks.
 */
using UnityEngine;
using VehiclePhysics.Specialized;

namespace VehicleDynamics {

public class AutoSpeedMode : IAutoSpeedMode, IVehiclePhysicsReliant, IVehicleReliant
{
    /// <summary>
    /// Last selector position seen by SetSwitch. Cancellations return ActiveAutoSpeedMode to this
    /// value, and ModifySpeed uses it, not the active mode, to pick which controller set-point to
    /// write.
    /// </summary>
    private PreselectionAutoSpeedMode AutoSpeedModeSwitch { get; set; }
    public PreselectionAutoSpeedMode ActiveAutoSpeedMode { get; private set; }
    public bool IsSpeedSetActive { get; private set; }
    public float TargetSpeed { get; protected set; }
    public bool DumpIsFloating { get; set; }

    protected VPDieselElectricController VPvehicle;
    private IRigidFrameHaulerBrakes brakes;

    /// <summary>
    /// Only a change of selector position does anything, so sending the same position again does
    /// not reset a mode that is already engaged.
    /// </summary>
    public void SetSwitch(PreselectionAutoSpeedMode switchMode)
    {
        if(switchMode != AutoSpeedModeSwitch){
            SetMode(switchMode);
            AutoSpeedModeSwitch = switchMode;
        }
    }
    /// <summary>
    /// Does nothing when the mode is unchanged. The preselected modes only record the choice and
    /// keep the controller's auto speed mode Off; only Cruise, Retarder and Both engage it.
    /// IsSpeedSetActive ends up true for every mode except Off.
    /// </summary>
    public void SetMode(PreselectionAutoSpeedMode newMode)
    { 
        if (newMode != ActiveAutoSpeedMode)
        {
            IsSpeedSetActive = true;

            switch (newMode)
            {
                case PreselectionAutoSpeedMode.Off:
                    ActiveAutoSpeedMode = newMode;
                    IsSpeedSetActive = false;
                    VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Off;
                    break;
                
                case PreselectionAutoSpeedMode.CruisePreselected:
                    ActiveAutoSpeedMode = PreselectionAutoSpeedMode.CruisePreselected;
                    VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Off;
                    break;
                case PreselectionAutoSpeedMode.RetarderPreSelected:
                    ActiveAutoSpeedMode = PreselectionAutoSpeedMode.RetarderPreSelected;
                    VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Off;
                    break;
                case PreselectionAutoSpeedMode.BothPreselected:
                    ActiveAutoSpeedMode = PreselectionAutoSpeedMode.BothPreselected;
                    VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Off;
                    break;
                    
                case PreselectionAutoSpeedMode.Cruise:
                    ActiveAutoSpeedMode = newMode;
                    VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Cruise;
                    break;
                
                case PreselectionAutoSpeedMode.Retarder:
                    ActiveAutoSpeedMode = newMode;
                    VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Retarder;
                    break;
                case PreselectionAutoSpeedMode.Both:
                    ActiveAutoSpeedMode = newMode;
                    VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Both;
                    break;
            }
        }
    }
    //acceleration
    public virtual void SetAccel()
    {
        // In preselected cruise or retarder, a vehicle moving faster than 0.2 engages the real
        // mode at the current target without adding the step, while a standing vehicle only raises
        // the stored target. For example, a target of 10 becomes 11 at standstill but engages at
        // 10 once the vehicle is rolling. BothPreselected only counts up, because SetSpeed is what
        // engages Both.
        switch(ActiveAutoSpeedMode)
        {
            case PreselectionAutoSpeedMode.CruisePreselected:
                if(VPvehicle.speed > 0.2f){
                    SetMode(PreselectionAutoSpeedMode.Cruise);
                    ModifySpeed(TargetSpeed);
                }else{
                    TargetSpeed += 1;
                }
                break;
            case PreselectionAutoSpeedMode.RetarderPreSelected:
                if(VPvehicle.speed > 0.2f){
                    SetMode(PreselectionAutoSpeedMode.Retarder);
                    ModifySpeed(TargetSpeed);
                }else{
                    TargetSpeed += 1;
                }
                break;
            case PreselectionAutoSpeedMode.Cruise:
                ModifySpeed(TargetSpeed + 1);
                break;
            case PreselectionAutoSpeedMode.Retarder:
                ModifySpeed(TargetSpeed + 1);
                break;
            case PreselectionAutoSpeedMode.BothPreselected:
                TargetSpeed += 1;
                break;
            case PreselectionAutoSpeedMode.Both:
                ModifySpeed(TargetSpeed + 1);
                break;
            case PreselectionAutoSpeedMode.Off:
                break;
        }
        // The plain += and -= branches bypass ModifySpeed's clamp, so this keeps the stored target
        // from going negative.
        TargetSpeed = Mathf.Clamp(TargetSpeed, 0, float.PositiveInfinity);
    }
    //deceleration
    public virtual void ResDecel()
    {
        // Mirrors SetAccel with a step of -1. At a target of 0 the decrement gives -1, which the
        // clamp below turns back into 0.
        switch (ActiveAutoSpeedMode)
        {
            case PreselectionAutoSpeedMode.CruisePreselected:
                if (VPvehicle.speed > 0.2f)
                {
                    SetMode(PreselectionAutoSpeedMode.Cruise);
                    ModifySpeed(TargetSpeed);
                }
                else
                {
                    TargetSpeed -= 1;
                }
                break;
            case PreselectionAutoSpeedMode.RetarderPreSelected:
                if (VPvehicle.speed > 0.2f)
                {
                    SetMode(PreselectionAutoSpeedMode.Retarder);
                    ModifySpeed(TargetSpeed);
                }
                else
                {
                    TargetSpeed -= 1;
                }
                break;
            case PreselectionAutoSpeedMode.Cruise:
                ModifySpeed(TargetSpeed - 1);
                break;
            case PreselectionAutoSpeedMode.Retarder:
                ModifySpeed(TargetSpeed - 1);
                break;
            case PreselectionAutoSpeedMode.BothPreselected:
                TargetSpeed -= 1;
                break;
            case PreselectionAutoSpeedMode.Both:
                ModifySpeed(TargetSpeed - 1);
                break;
            case PreselectionAutoSpeedMode.Off:
                break;
        }
        TargetSpeed = Mathf.Clamp(TargetSpeed, 0, float.PositiveInfinity);
    }

    /// <summary>
    /// Engages Both from BothPreselected at the current target, but only while the speed is above
    /// 0.2; otherwise the call does nothing.
    /// </summary>
    public void SetSpeed()
    {
        if(ActiveAutoSpeedMode == PreselectionAutoSpeedMode.BothPreselected && VPvehicle.speed > 0.2f)
        {
            SetMode(PreselectionAutoSpeedMode.Both);
            ModifySpeed(TargetSpeed);
        }
    }

    /// <summary>
    /// Steps back from Both to BothPreselected and resets the target to 10, which also rewrites the
    /// controller set-points.
    /// </summary>
    public void DisableSpeed()
    {
        if (ActiveAutoSpeedMode == PreselectionAutoSpeedMode.Both)
        {
            SetMode(PreselectionAutoSpeedMode.BothPreselected);
            ResetSettledSpeeds();
        }
    }

    /// <summary>
    /// Stores the clamped target and writes it to the set-point chosen by the selector position.
    /// For example, with the selector at CruisePreselected and Cruise engaged, only
    /// cruiseControlSpeedKph changes. With the selector Off, only TargetSpeed changes.
    /// </summary>
    protected void ModifySpeed(float value)
    {
        TargetSpeed = Mathf.Clamp(value, 0, float.PositiveInfinity);
        switch (AutoSpeedModeSwitch)
        {
            case PreselectionAutoSpeedMode.Cruise:
                VPvehicle.cruiseControlSpeedKph = Mathf.Clamp(value, 0, float.PositiveInfinity);
                break;
            case PreselectionAutoSpeedMode.Retarder:
                VPvehicle.autoRetarderSpeedKph = Mathf.Clamp(value, 0, float.PositiveInfinity);
                break;
            case PreselectionAutoSpeedMode.CruisePreselected:
                VPvehicle.cruiseControlSpeedKph = Mathf.Clamp(value, 0, float.PositiveInfinity);
                break;
            case PreselectionAutoSpeedMode.RetarderPreSelected:
                VPvehicle.autoRetarderSpeedKph = Mathf.Clamp(value, 0, float.PositiveInfinity);
                break;
            case PreselectionAutoSpeedMode.Both:
            case PreselectionAutoSpeedMode.BothPreselected:
                VPvehicle.cruiseControlSpeedKph = TargetSpeed;
                VPvehicle.autoRetarderSpeedKph = TargetSpeed;
                break;

        }
    }


    /// <summary>
    /// When data channel 0, id 9 reads -1, the target is reset and the active mode falls back to
    /// the selector position. If that fallback actually changes the mode to one other than Off,
    /// SetMode sets IsSpeedSetActive back to true. After that, any brake input at or above 0.1
    /// releases the engaged mode to the selector position.
    /// </summary>
    private void CheckAutoSpeedDisabling()
    {
        if (VPvehicle.data.Get(0, 9) == -1)
        {
            IsSpeedSetActive = false;
            ResetSettledSpeeds();
            SetMode(AutoSpeedModeSwitch);
        }
        
        switch (ActiveAutoSpeedMode)
        {
            case PreselectionAutoSpeedMode.Cruise:
                if(brakes.ServiceBrake >= 0.1f || brakes.RetarderPedal >= 0.1f)
                    SetMode(AutoSpeedModeSwitch);
                break;
            case PreselectionAutoSpeedMode.Retarder:
                // The raw value is scaled by 10000, so the 0.1 release point is a raw reading of
                // 1000.
                if(VPvehicle.data.Get(0,1) /10000f >= 0.1f)
                    SetMode(AutoSpeedModeSwitch);
                break;
            case PreselectionAutoSpeedMode.Both:
                if (VPvehicle.data.Get(0, 1) / 10000f >= 0.1f || brakes.ServiceBrake >= 0.1f || brakes.RetarderPedal >= 0.1f || brakes.EmergencyBrake >= 0.1f)
                    SetMode(AutoSpeedModeSwitch);
                break;
        }
    }

    /// <summary>
    /// Turns the mode Off when the parking or load-dump brake is applied, the brakes are not
    /// blocked, and data channel 1, id 3 reads 0. The selector position itself is left as it was.
    /// </summary>
    private void CheckInnerAutoSpeedDisable()
    {
        if ((brakes.ParkingBrake  || brakes.LoadDumpBrake)
            && !brakes.BlockedBrakes
            && VPvehicle.data.Get(1, 3) == 0)
            SetMode(PreselectionAutoSpeedMode.Off);
    }

    private void ResetSettledSpeeds()
    {
        // Every cancellation resets the target to 10.
        TargetSpeed = 10;
        ModifySpeed(TargetSpeed);
    }

    public void Update()
    {
        // The inner check runs second, so when both checks apply in the same frame, its Off wins
        // over the fallback to the selector position.
        CheckAutoSpeedDisabling();
        CheckInnerAutoSpeedDisable();
    }

    public void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase)
    {
        // This is a direct cast, so a vehicle base of another type throws here.
        VPvehicle = (VPDieselElectricController)vehiclebase;
    }

    public void SetVehicle(Vehicle vehicle)
    {
        // These brake inputs are read by both cancellation checks on every Update.
        brakes = vehicle.GetInteriorComponent<IRigidFrameHaulerBrakes>();
    }
}
}
