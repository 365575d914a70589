/*
 * Replaces the two-wheel controller's own balancing with a lean model driven by seat sensor and
 * inclinometer inputs. SetVehiclePhysics turns off the controller's equilibrium aids, finds the
 * rear wheel and enables the component, which Awake leaves disabled. On each physics step it
 * steers the front wheel from the handlebar input plus a lean term, torques the body back toward
 * upright, steers the rear wheel against the lean, freezes Z rotation while leaning past a
 * threshold, and eases LeanInput toward the filtered desired inclination. The front-wheel update
 * scales and adds to SteerInput in place, so SteerInput should be set anew on every step.
 */
using System;
using EdyCommonTools;
using UnityEngine;
using UnityEngine.Serialization;
using VehiclePhysics;

namespace VehicleDynamics
{
public class MotorcycleLeanWorkarround : MonoBehaviour, IVehicleReliant, IMotorcycleLean
{
    public float LeanBasedOnSeatSensors { get; set; }
    public float LeanBasedOnInclinometer { get; set; }
    public float LeanInput { get; set; }
    public float BankAngle { get; private set; }

    public int inputActionId;


    [FormerlySerializedAs("m_HandleBarCurve")]
    public AnimationCurve handlebarCurve;
    [FormerlySerializedAs("m_InclinationCurve")]
    public AnimationCurve inclinationCurve;

    public float SpeedNorm { get; private set; }

    /// <summary>
    /// Speed is divided by this value to give the input for both curves, so speeds above it give
    /// values greater than 1.
    /// </summary>
    public float MaxSpeed
    {
        get { return maxSpeed; }
        set { this.maxSpeed = value; }
    }

    [SerializeField] private float maxSpeed = 33.333336f;
    public bool doConstraints = true;
    public float threshold = 0.1f;
    public bool doKeepVertical = true;
    public float keepVerticalFactor = 1f;
    public ForceMode mode = ForceMode.Acceleration;
    private VPTwoWheelController motorcycle;
    private Rigidbody rb;
    public float maxSteerBackAngle = 7f;
    public float maxSteerFrontAngleForInclinationHelp = 10f;
    public float bodyInclinationMultiplier = 0.5f;
    public float headInclinationMultiplier = 0.5f;
    public float headPitchDeadzone = 10f;
    public float inclinationDeadzone = 0.1f;

    [Serializable]
    public class WheelTurn
    {
        public int index;

        public float maxAngle;
        public float bias;
        public float cachedValue;

        /// <summary>
        /// Caps speedNorm at 1 so the value passed to BiasedLerpRaw never goes below 0. The angle
        /// is then scaled by maxAngle and also stored in cachedValue.
        /// </summary>
        public float GetSteerAngle(float speedNorm)
        {
            speedNorm = Mathf.Min(1f, speedNorm);
            float angle = BiasedRatio.BiasedLerpRaw(1f - speedNorm, bias) * maxAngle;
            cachedValue = angle;
            return angle;
        }
    }

    public float counterSteerMaxTurn;

    public float desiredInclination;
    public float desiredCounterSteerInclination;
    public float inclinometerLeanFactor;
    public bool counterSteering;
    public float seatSensorLeanFactor = 1f;
    public float angularDrag = 5f;
    private float handlebarSteer;
    public WheelTurn frontWheel;
    public WheelTurn rearWheel;
    private float steerRawValue;
    private float LeanRaw;

    private void Awake()
    {
        desiredCounterSteerInclination = 0f;
        // The component stays disabled until SetVehiclePhysics supplies the motorcycle, because
        // FixedUpdate dereferences it.
        enabled = false;
    }

    public void SetVehicle(Vehicle vehicle)
    {
        SetVehiclePhysics(vehicle.VehicleBase);
    }

    public void SetVehiclePhysics(VehicleBase v)
    {
        // This is a direct cast, so a vehicle base of another type throws here. Turning off the
        // controller's keep-vertical and equilibrium aids leaves balance to KeepVertical's torque
        // and the Z-rotation constraint.
        this.motorcycle = (VPTwoWheelController)v;
        rb = motorcycle.cachedRigidbody;
        motorcycle.forceKeepVertical = false;
        motorcycle.equilibriumFactor = 0f;
        motorcycle.autoEquilibrium = false;
        // The default wheel on axle 1 is taken as the rear wheel; the front WheelTurn index is not
        // set here.
        rearWheel.index = motorcycle.GetWheelIndex(1, VehicleBase.WheelPos.Default);
        enabled = true;
    }


    public void FixedUpdate()
    {
        if (!motorcycle.initialized)
            return;

        // Front and rear steering use the previous step's LeanInput, which is eased toward the new
        // target only at the end, so a lean change reaches the wheels one step later.
        UpdateFrontWheel();
        KeepVertical();

        float speed = motorcycle.speed;
        SpeedNorm = speed / maxSpeed;
        UpdateRearWheel();
        UpdateConstraints();
        ProcessLean();
        UpdateAngularDrag();
        // The easing rate is the sum of both lean factors per second. Factors of 1 and 1 move
        // LeanInput by 2 per second, which is 0.04 in a 0.02 s step, since Time.deltaTime returns
        // the fixed timestep inside FixedUpdate.
        LeanInput = Mathf.MoveTowards(LeanInput, desiredInclination, Time.deltaTime * (inclinometerLeanFactor + seatSensorLeanFactor));
    }

    private void KeepVertical()
    {
        BankAngle = QuaternionUtils.GetRoll(motorcycle.cachedTransform.localRotation);
        if (doKeepVertical)
        {
            // The torque about the local forward axis opposes the current roll angle in proportion
            // to keepVerticalFactor.
            rb.AddRelativeTorque(-keepVerticalFactor*BankAngle * Vector3.forward, mode);
        }
    }

    private void UpdateConstraints()
    {
        if (!doConstraints)
            return;

        // While leaning past the threshold, Z rotation is frozen to hold the bank angle; below it,
        // rotation is free again. Both branches replace all rigidbody constraints, not only Z.
        if (Mathf.Abs(LeanInput) > threshold)
        {
            rb.constraints = RigidbodyConstraints.FreezeRotationZ;
        }
        else
        {
            rb.constraints = RigidbodyConstraints.None;
        }
    }

    private void ProcessLean()
    {
        // Both sources are weighted and summed, then the dead-zone filter and body multiplier
        // produce the target. A raw lean of 0.3 with a dead zone of 0.1 maps to 0.25, and the 0.5
        // multiplier gives 0.125.
        LeanRaw = LeanBasedOnInclinometer * inclinometerLeanFactor + LeanBasedOnSeatSensors * seatSensorLeanFactor;
        desiredInclination = FilteredLean(LeanRaw) * bodyInclinationMultiplier;
    }

    private void UpdateAngularDrag()
    {
        rb.angularDrag = angularDrag;
    }


    private void UpdateFrontWheel()
    {
        float speed = motorcycle.speed;
       

        // When counter-steering is on or the handlebar curve is positive at this speed, the steer
        // input is scaled in place by the curve; otherwise it is cleared. Either way the lean term
        // is added next and the sum is written to channel 0, id 0.
        if (counterSteering || handlebarCurve.Evaluate(speed / maxSpeed) > 0f)
            steerRawValue *= handlebarCurve.Evaluate(speed / maxSpeed);
        else
            steerRawValue = 0f;

        // The lean term is expressed as a fraction of the controller's maximum steer angle.
        // LeanInput 0.1, a help angle of 10, a curve value of 1 and a 30-degree maximum give about
        // 0.033.
        float inclinationSteer = LeanInput * maxSteerFrontAngleForInclinationHelp *
                                 inclinationCurve.Evaluate(speed / maxSpeed) /
                                 motorcycle.maxSteerAngle;

        steerRawValue += inclinationSteer;
        SetData(0, 0, steerRawValue);
    }

    private void SetData(int channel, int id, float value)
    {
        // Values are scaled by 10000 before they are stored.
        motorcycle.data.Set(channel, id, Utils.Float2ODBII(value, 10000));
    }


    private void UpdateRearWheel()
    {
        VehicleBase.WheelState rearWheelState = motorcycle.wheelState[rearWheel.index];

        float speed = motorcycle.speed;
        // The rear wheel steers opposite to the lean: LeanInput 0.2, a curve value of 1 and a
        // 7-degree limit give -1.4 degrees.
        rearWheelState.steerAngle = -LeanInput * maxSteerBackAngle *inclinationCurve.Evaluate(speed / MaxSpeed);
    }

    private float FilteredLean(float _leanRaw)
    {
        // Inputs within ±inclinationDeadzone give 0. Beyond the dead zone, the range out to 0.5 is
        // stretched onto 0 to 0.5 so the output rises from zero at the edge, and each side is
        // handled separately to keep the sign.
        if (_leanRaw > inclinationDeadzone)
        {
            return MathUtils.Scale(_leanRaw, inclinationDeadzone, 0.5f, 0f, 0.5f);
        }
        else if (_leanRaw < -inclinationDeadzone)
        {
            return MathUtils.Scale(_leanRaw, -inclinationDeadzone, -0.5f, 0f, -0.5f);
        }
        return 0f;
    }

    public float SteerInput
    {
        // The stored value is scaled and added to in UpdateFrontWheel.
        set => steerRawValue = value;
    }
}
}
