/*
 * Moves a fork lifter's joints from normalized speed commands and estimates the carried load from
 * the lift joint's constraint force. The joints are AGX constraints: lift, tilt, side shift, an
 * optional forward shift and an optional double fork. Each OnUpdate reads engine state from the
 * injected powertrain and scales the lift force cap by normalized RPM. It then updates the mass
 * estimate, and for every joint either applies the commanded speed or holds the joint with its
 * lock controller, before copying the lift position to the column arms. Init must run before
 * OnUpdate, because it fetches each constraint's controllers and creates the mass filter that the
 * update path uses. After spawning, a coroutine pulls every joint to position zero while the
 * per-joint logic is paused.
 */
using AGXUnity;
using QuanevexCommon.VO;
using System;
using System.Text;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VehicleDynamics.AGX
{ 
    
    /// <summary>
    /// Every actuated joint uses three controllers from its constraint: a target-speed controller
    /// moves it, a lock controller pins it at a stored position, and a range controller gives the
    /// travel limits checked before any move.
    /// </summary>
    public class FFLiftAGX : BaseVehicleComponent, ILifterAGX
    {
        /// <summary>
        /// Joint constraints assigned in the inspector. Tilt is read as an angle in radians and the
        /// others as linear positions; shift may be left empty, since SetShiftSpeed and LockShift
        /// skip it.
        /// </summary>
        public Constraint cons_lift;
        public Constraint cons_tilt;
        public Constraint cons_side;
        public Constraint cons_shift;
        /// <summary>
        /// These four form the double fork: the inner pair moves first and the outer pair second,
        /// and both members of a pair always get the same speed.
        /// </summary>
        public Constraint cons_side_outer_Rfork;
        public Constraint cons_side_outer_Lfork;
        public Constraint cons_side_inner_Rfork;
        public Constraint cons_side_inner_Lfork;
        
        /// <summary>
        /// Filled by Init from the matching constraint; left null when that constraint is not
        /// assigned.
        /// </summary>
        protected TargetSpeedController liftSpeedController;
        TargetSpeedController tiltSpeedController; 
        TargetSpeedController sideSpeedController; 
        TargetSpeedController shiftSpeedController;
        TargetSpeedController outerRForkSpeedController;
        TargetSpeedController outerLForkSpeedController;
        TargetSpeedController innerRForkSpeedController;
        TargetSpeedController innerLForkSpeedController;
        
        protected LockController liftLockController; 
        LockController tiltLockController; 
        LockController sideLockController; 
        LockController shiftLockController;
        LockController outerRForkLockController;
        LockController outerLForkLockController;
        LockController innerRForkLockController;
        LockController innerLForkLockController;
        
        protected RangeController liftRangeController;
        RangeController tiltRangeController; 
        RangeController sideRangeController; 
        RangeController shiftRangeController;
        RangeController outerRForkRangeController;
        RangeController outerLForkRangeController;
        RangeController innerRForkRangeController;
        RangeController innerLForkRangeController;
        
        /// <summary>
        /// Set true when a joint is given a valid move command and false whenever its lock method
        /// runs; exposed through the Is*Active properties.
        /// </summary>
        protected bool lifterActive = false;
        bool siderActive = false;
        bool shifterActive = false;
        bool tilterActive = false;

        /// <summary>
        /// Base joint speeds, multiplied by the command and HydraulicEffectiveness; the lift speed
        /// is also scaled by engine RPM.
        /// </summary>
        [Header("Configuration")] 
        [SerializeField] protected float speedLift = 0.3f;
        [SerializeField] float speedSide = 0.2f;
        [SerializeField] float speedShift = 0.2f;
        [SerializeField] float speedTilt = 0.2f;
        /// <summary>
        /// End-of-travel margin for the lift, side, shift and fork joints: a move toward a limit is
        /// refused once the joint is within this distance of it. For example, a lift range max of
        /// 3.0 blocks raising above 2.995.
        /// </summary>
        [SerializeField] protected float endOfRunThresholdMeters = 0.005f;
        /// <summary>
        /// Tilt margin in degrees; it is converted to radians before being compared with the joint
        /// angle.
        /// </summary>
        [SerializeField] float endOfRunThresholdDegrees = 1f;
        /// <summary>
        /// Force ceiling used when lowering, and, after scaling by normalized RPM, when raising.
        /// </summary>
        [SerializeField] protected float maxForce = 20000f;
        /// <summary>
        /// Margin on the measured lift force: raising is allowed only while the RPM-scaled cap
        /// exceeds that force times this factor.
        /// </summary>
        [SerializeField] protected float factor = 1.2f;

        float _initialTiltAngle;
     

        /// <summary>
        /// Sum of the ignore-list body masses. MassLoaded subtracts it from the force-derived mass.
        /// </summary>
        double _initialForkMass = 0;
        /// <summary>
        /// Output vectors reused by CalculateTotalMass for each lift force read.
        /// </summary>
        agx.Vec3 _cachedForceVector;
        agx.Vec3 _cachedTorqueVector;
        /// <summary>
        /// Restarted whenever the lift accelerates sharply; mass is sampled only after it has run
        /// past its threshold. Init replaces this unstarted timer with a running one.
        /// </summary>
        agx.Timer timer = new agx.Timer(false);
        
        /// <summary>
        /// Lift speed from the previous update, used to estimate acceleration.
        /// </summary>
        private double lifterSpeedPrev;
        /// <summary>
        /// Smoothed force-derived mass of everything the lift joint carries. It keeps its previous
        /// value while the timer is below threshold.
        /// </summary>
        private double totalMass;

        /// <summary>
        /// Resolved in InjectDependencies. Without it, engineOn stays true and engineNormalizedRPM
        /// stays zero.
        /// </summary>
        protected PowerTrainAGX _powerTrainAGX;
        protected bool engineOn = true;

        [Tooltip("Rigidbodies to exclude from mass calculation")]
        public List<RigidBody> agxRigidBodyMassIgnoreList;
        
        /// <summary>
        /// For each command, the sign picks the direction, the magnitude scales the configured
        /// speed, and zero holds the joint.
        /// </summary>
        public float NormalizedLifterSpeedCmd { get; set; }
        public float NormalizedTiltSpeedCmd { get; set; }
        public float NormalizedSideSpeedCmd { get; set; }
        public float NormalizedShiftSpeedCmd { get; set; }
        public float NormalizedOpenForkSpeedCmd { get; set; }
        
        /// <summary>
        /// Multiplier applied to every commanded joint speed; Init sets it to 1.
        /// </summary>
        public float HydraulicEffectiveness { get; set; }
        
        /// <summary>
        /// Ratio of actual lift speed to speedLift. It can reach 2, because setLifterSpeed allows
        /// up to twice speedLift: 0.6 / 0.3 = 2.
        /// </summary>
        public float NormalizedLiftSpeed { get { return cons_lift != null ? cons_lift.GetCurrentSpeed() / speedLift : 0f; } }
        /// <summary>
        /// Lift position as a fraction of the range maximum, clamped to 0..1; for example, 1.5 with
        /// a max of 3.0 gives 0.5.
        /// </summary>
        public float NormalizedLiftValue { get { return Mathf.Clamp01(LiftValue / cons_lift.GetController<RangeController>().Range.Max); } }
        /// <summary>
        /// Rounded to two decimals; reads 0 when no lift constraint is assigned.
        /// </summary>
        public float LiftValue { get { return cons_lift != null ? (float) Math.Round(cons_lift.GetCurrentAngle(), 2) : 0f; } }
        public float SideShiftValue {  get { return cons_side != null ? (float)Math.Round(cons_side.GetCurrentAngle(), 2) : 0f; } }
        /// <summary>
        /// Reported in degrees, converted from the joint's radians and then rounded.
        /// </summary>
        public float TiltValue {  get { return cons_tilt != null ? (float)Math.Round(agx.agxSWIG.radiansToDegrees(cons_tilt.GetCurrentAngle()), 2) : 0f; } }
        public float ForwardShiftValue { get { return cons_shift != null ? (float)Math.Round(cons_shift.GetCurrentAngle(), 2) : 0f; } }

        /// <summary>
        /// Rounded force-derived mass minus the ignore-list mass, never below zero. A total of 1500
        /// with 300 ignored gives 1200; a total of 250 with 300 ignored gives 0.
        /// </summary>
        public float MassLoaded { get { return cons_lift != null ? Mathf.Clamp(Mathf.Round((float) (totalMass - _initialForkMass)), 0, float.MaxValue) : 0f; } }
        public bool IsTouchingGround { get; private set; }

        /// <summary>
        /// True when any of the four main joints reports a nonzero speed and the engine is on.
        /// </summary>
        public bool IsMoving
        {
            get { return (cons_lift.GetCurrentSpeed()!= 0 || cons_side.GetCurrentSpeed() != 0 ||
                         cons_tilt.GetCurrentSpeed() != 0 || cons_shift.GetCurrentSpeed() != 0)
                         && engineOn; }
        }

        /// <summary>
        /// Both lift properties return the same flag, which is false while raising is refused for
        /// lack of force.
        /// </summary>
        public bool IsLifting { get { return lifterActive;} }
        public bool IsLiftActive { get { return lifterActive; } }
        public bool IsSideActive { get { return siderActive; } }
        public bool IsTiltActive { get { return tilterActive; } }
        public bool IsShiftActive { get { return shifterActive; } }


        public event ForkCollision OnForkCollision;
        public event ForkTouchingGround OnForkTouchingGround;
        public event ForkUp OnForkIsNotTouchingGround;
        public event OnPalletLoad OnPalletLoad;
        public event OnPalletUnload OnPalletUnload;

        /// <summary>
        /// When enabled, the mass estimate is replaced by a held value that is updated only every
        /// Steps passes.
        /// </summary>
        [Header("Mass Calculation Filter")]
        public bool EnableMassFilter = false;

        /// <summary>
        /// Number of roughly one-second passes the filter waits before accepting a new mass;
        /// applied in Init and by SetMassSteps.
        /// </summary>
        [Range(1,10)]
        [SerializeField] 
        public int Steps = 2;
        
        private BasicStepValueController _smoothing;

        /// <summary>
        /// Current force cap for raising, exposed in the inspector as an output.
        /// </summary>
        [Header("Outputs")]
        [SerializeField] protected float currentMaxForcePerRPM = 0;

        /// <summary>
        /// Scales maxForce by engine speed: 20000 at half the max RPM gives 10000. It is recomputed
        /// every OnUpdate before setLifterSpeed reads it.
        /// </summary>
        private void CalculateMaxForcePerRPM()
        {
            currentMaxForcePerRPM = maxForce * engineNormalizedRPM;
        }
        
        /// <summary>
        /// Estimates the carried mass from the vertical lift force, sampling only while the lift
        /// has not recently changed speed sharply, then passes the result through the step filter.
        /// </summary>
        private void CalculateTotalMass()
        {
            double lifterSpeed = 0.0;
            liftSpeedController.Native.getVelocity(ref lifterSpeed);

            // Finite-difference acceleration over the fixed step. Anything beyond ±1 restarts the
            // timer, so no sample is taken while the lift is speeding up or slowing down and the
            // joint force includes more than the load's weight.
            double accel = (lifterSpeed - lifterSpeedPrev) / Time.fixedDeltaTime;

            if (accel > 1.0 || accel < -1.0) 
                timer.reset(true);

            // Make sure there is some slack time after the lock controller has run. This will degrade the mass calculation frequency but handle it better
            if (timer.getTime() > 250)
            {
                // Only the y component is used: mass = floor(Fy / g), so Fy 14715 with g 9.81
                // gives 1500. A failed force read sets the mass to zero.
                if (cons_lift.Native.getLastForce(0, ref _cachedForceVector, ref _cachedTorqueVector))
                    totalMass = Math.Floor(_cachedForceVector.y / agx.agxSWIG.GRAVITY_ACCELERATION);
                else
                    totalMass = 0.0;
            }
            
            // Runs every update, including while the timer is below threshold, so between samples
            // the filter receives the held value.
            totalMass = _smoothing.Smooth((float) totalMass);

            lifterSpeedPrev = lifterSpeed;
        }
        
        private bool _init;
        private bool _isSpawning;
        private bool _isTrimming;
        private bool _hasDoubleFork;
        private bool _isMovementLocked;
        private bool _isSideLocked;

        /// <summary>
        /// Step-and-hold filter. When enabled, it returns the last accepted value until its pass
        /// counter, advanced at most once per elapsed second of game time, equals StepsInSeconds;
        /// it then accepts the current input and restarts the count. When disabled, it passes
        /// values through unchanged.
        /// </summary>
        private class BasicStepValueController
        {
            private float _initialValue;

            public bool Enabled;
            public int StepsInSeconds = 1;
        
            private int _currentPass = 0;
            private float _lastTime = 0;

            public BasicStepValueController(float initialValue, int steps)
            {
                Set(initialValue, steps);
            }

        
            /// <summary>
            /// Resets the held value, the step count and the clock, so the first pass is counted
            /// once game time exceeds one second.
            /// </summary>
            public void Set(float initialValue, int steps)
            {
                _initialValue = initialValue;
                StepsInSeconds = steps;
                _currentPass = 0;
                _lastTime = 0;
            }
        
            public float Smooth(float val)
            {
                if (!Enabled)
                    return val;

                // Counts passes by elapsed game time, not by calls, so the filter's timing does
                // not depend on frame rate.
                if (Time.time - _lastTime > 1f)
                {
                    _currentPass++;
                    _lastTime = Time.time;
                }

                // With 2 steps, the held value is returned until the second pass; the input is
                // then accepted and counting starts over, so the output changes about every two
                // seconds.
                if(_currentPass != StepsInSeconds)
                    return _initialValue;

                _currentPass = 0;
                _initialValue = val;

                return val;
            }
        }
        
        #region INITIALIZE 
        
        /// <summary>
        /// Fetches the controllers of each assigned constraint, detects the double fork, collects
        /// the column arms, sets up mass filtering and the ignore-list mass, and starts the timer.
        /// Setting _init last lets ToString report real values.
        /// </summary>
        public override void Init()
        {
            if (cons_lift)
            {
                liftSpeedController = cons_lift.GetController<TargetSpeedController>();
                liftLockController = cons_lift.GetController<LockController>();
                liftRangeController = cons_lift.GetController<RangeController>();

                // Make sure we compute the force so we can read it
                cons_lift.Native.setEnableComputeForces(true);
            }
            if (cons_side)
            {
                sideSpeedController = cons_side.GetController<TargetSpeedController>();
                sideLockController = cons_side.GetController<LockController>();
                sideRangeController = cons_side.GetController<RangeController>();
            }
            if (cons_tilt)
            {
                tiltSpeedController = cons_tilt.GetController<TargetSpeedController>();
                tiltLockController = cons_tilt.GetController<LockController>();
                tiltRangeController = cons_tilt.GetController<RangeController>();
            }
            if (cons_shift)
            {
                shiftSpeedController = cons_shift.GetController<TargetSpeedController>();
                shiftLockController = cons_shift.GetController<LockController>();
                shiftRangeController = cons_shift.GetController<RangeController>();
            }
            if (cons_side_inner_Lfork)
            {
                innerLForkSpeedController =
                    cons_side_inner_Lfork.GetController<TargetSpeedController>();
                innerLForkLockController =
                    cons_side_inner_Lfork.GetController<LockController>();
                innerLForkRangeController =
                    cons_side_inner_Lfork.GetController<RangeController>();
            }
            if (cons_side_inner_Rfork)
            {
                innerRForkSpeedController =
                    cons_side_inner_Rfork.GetController<TargetSpeedController>();
                innerRForkLockController =
                    cons_side_inner_Rfork.GetController<LockController>();
                innerRForkRangeController =
                    cons_side_inner_Rfork.GetController<RangeController>();
            }

            if (cons_side_outer_Lfork)
            {
                outerLForkSpeedController =
                    cons_side_outer_Lfork.GetController<TargetSpeedController>();
                outerLForkLockController =
                    cons_side_outer_Lfork.GetController<LockController>();
                outerLForkRangeController =
                    cons_side_outer_Lfork.GetController<RangeController>();
            }

            if (cons_side_outer_Rfork)
            {
                outerRForkSpeedController =
                    cons_side_outer_Rfork.GetController<TargetSpeedController>();
                outerRForkLockController =
                    cons_side_outer_Rfork.GetController<LockController>();
                outerRForkRangeController =
                    cons_side_outer_Rfork.GetController<RangeController>();
            }

            // Only the outer pair is checked, but the double-fork paths also drive both inner
            // constraints, so all four must be assigned together.
            _hasDoubleFork = cons_side_outer_Lfork && cons_side_outer_Rfork;
            
            //First Init, grab arm componenets also
            if (columnArmsHolder != null)
            {
                // Each call appends to columnArms without clearing it first.
                ExtensibleArm[] arms = columnArmsHolder.GetComponents<ExtensibleArm>();
                for (int i = 0; i < arms.Length; i++)
                    columnArms.Add(arms[i]);
            }
            
            // Starts with a held value of zero, so with the filter enabled the mass reads zero
            // until the first step is accepted.
            _smoothing = new BasicStepValueController(0, Steps);
            SetMassEnable(EnableMassFilter);

            _initialForkMass = 0;

            // Adds the user-set mass of each listed body; null entries are skipped.
            if (agxRigidBodyMassIgnoreList != null)
            {
                foreach (var body in agxRigidBodyMassIgnoreList)
                {
                    if(body != null)
                        _initialForkMass += body.MassProperties.Mass.UserValue;
                }
            }

            SaveRanges();

            // A running timer means the first mass sample comes only after the threshold has
            // elapsed.
            timer = new agx.Timer(true);

            HydraulicEffectiveness = 1f;
            _init = true;
            
        }
        
        #endregion
        
        /// <summary>
        /// Current RPM divided by max RPM, refreshed by updateInputs; it stays zero without a
        /// powertrain.
        /// </summary>
        private float engineNormalizedRPM;
        
        /// <summary>
        /// Must run before OnUpdate for engine state and lift speed scaling to have a powertrain to
        /// read.
        /// </summary>
        public override void InjectDependencies(IContainer container)
        {
            _powerTrainAGX = container.GetVehicleComponent<PowerTrainAGX>();
        }

        private void updateInputs()
        {
            if (_powerTrainAGX)
            {
                // Engine state is polled each update; with no powertrain, the previous values are
                // kept.
                engineOn = _powerTrainAGX.IsWorking();
                engineNormalizedRPM = _powerTrainAGX.Rpm() / _powerTrainAGX.MaxRpm;
            }
        }
        /// <summary>
        /// Order matters: engine inputs feed the RPM force cap that setLifterSpeed reads, and the
        /// mass is computed from the previous step's lift force before this update changes any
        /// controller.
        /// </summary>
        public override void OnUpdate()
        {
            updateInputs();
            CalculateMaxForcePerRPM();
            CalculateTotalMass();
            // While trimming, the coroutine owns the controllers, so neither the lock path nor the
            // command path runs.
            if (!_isTrimming)
            {
                // With the engine off or movement locked, every joint is held where it is. During spawning the
                // command path runs instead, so joints are not frozen mid-placement.
                if ((!engineOn || _isMovementLocked) && !_isSpawning)
                {
                    LockElevator();
                    LockColumn();
                    LockSide();
                    LockShift();
                    if (_hasDoubleFork)
                        LockDoubleFork();
                }
                else
                {
                    // Each setter either applies its valid command or locks its own joint, so
                    // every joint leaves this branch either moving or held.
                    setLifterSpeed();
                    SetTiltSpeed();
                    SetSideSpeed();
                    SetShiftSpeed();
                    if (_hasDoubleFork)
                        SetDoubleForkSpeed();
                }
            }
            
            // Runs even while trimming, so the arms follow the lift as it is pulled to zero.
            foreach (ExtensibleArm arm in columnArms)
                arm.ArmLength = LiftValue;
        }

        /// <summary>
        /// Reused by ToString to avoid allocating a new builder on every call.
        /// </summary>
        private StringBuilder _sb = new StringBuilder();

        [Header("Column Configuration")]
        [Tooltip("This object contains the extensible arms that move the physical and visual pieces of the column")]
        public GameObject columnArmsHolder;
        List<ExtensibleArm> columnArms = new List<ExtensibleArm>();
        
        #region Panel Information
        
        /// <summary>
        /// Builds a multi-line status text. Before Init it returns only a fixed message, because
        /// the speed controllers it reads have not been fetched yet.
        /// </summary>
        public override string ToString()
        {
            _sb.Clear();
            if (!_init)
                return "Not initialized";

            _sb.Append("-- Lifter Info ---\n");
            _sb.Append($"Normalized Lift Speed Input: {NormalizedLifterSpeedCmd:F3}\n");
            _sb.Append($"Normalized Tilt Speed Input: {NormalizedTiltSpeedCmd:F3}\n");
            _sb.Append($"Normalized Shift Speed Input: {NormalizedShiftSpeedCmd:F3}\n");
            _sb.Append($"Normalized Side Speed Input: {NormalizedSideSpeedCmd:F3}\n");
            _sb.Append($"Normalized Lift Value: {NormalizedLiftValue:F3}\n");
            _sb.Append($"Hydraulic Effectiveness: {HydraulicEffectiveness:F3}\n");

            _sb.Append($" Lift\n");
            _sb.Append($"    Speed: {liftSpeedController.Speed:F3}\n");
            _sb.Append($"     Lift: {LiftValue:F3}\n");
            
            _sb.Append($" Side\n");
            _sb.Append($"    Speed Target: {sideSpeedController.Speed:F3}\n");
            _sb.Append($"    Value: {SideShiftValue:F3}\n");
            
            _sb.Append($" Tilt\n");
            _sb.Append($"    Speed Target: {tiltSpeedController.Speed:F3}\n");
            _sb.Append($"     Tilt: {TiltValue:F3}\n");
            
            _sb.Append($" Shift\n");
            _sb.Append($"    Speed Target: {shiftSpeedController.Speed:F3}\n");
            _sb.Append($"     Shift: {ForwardShiftValue:F3}\n");

            _sb.Append($"Mass Loaded: {MassLoaded:F3}\n");
            return _sb.ToString();
        }
        
        #endregion
        
        /// <summary>
        /// While spawning, OnUpdate takes the command path even with the engine off or movement
        /// locked.
        /// </summary>
        public override void OnStartSpawn()
        {
            _isSpawning = true;
        }
        
        public override void OnFinishSpawn()
        {
            _isSpawning = false;
            // Once placement ends, every joint is pulled to zero for one second.
            StartCoroutine(trimToZero(1f));
        }

        /// <summary>
        /// Pulls every assigned joint to position zero using its lock controller alone, then
        /// releases control back to OnUpdate after the given time.
        /// </summary>
        IEnumerator trimToZero(float _trimTime)
        {
            _isTrimming = true;
            if (cons_lift)
            {
                // With the speed controller off and the lock target at zero, only the lock
                // controller acts, pulling the joint toward position 0.
                liftSpeedController.Enable = false;
                liftSpeedController.LockAtZeroSpeed = false;
                liftLockController.Enable = true;
                liftLockController.Position = 0f;
            }
            if (cons_side)
            {
                sideSpeedController.Enable = false;
                sideSpeedController.LockAtZeroSpeed = false;
                sideLockController.Enable = true;
                sideLockController.Position = 0f;
            }
            if (cons_tilt)
            {
                tiltSpeedController.Enable = false;
                tiltSpeedController.LockAtZeroSpeed = false;
                tiltLockController.Enable = true;
                tiltLockController.Position = 0f;
            }
            if (cons_shift)
            {
                shiftSpeedController.Enable = false;
                shiftSpeedController.LockAtZeroSpeed = false;
                shiftLockController.Enable = true;
                shiftLockController.Position = 0f;
            }
            if (cons_side_inner_Lfork)
            {
                innerLForkSpeedController.Enable = false;
                innerLForkSpeedController.LockAtZeroSpeed = false;
                innerLForkLockController.Enable = true;
                innerLForkLockController.Position = 0f;
            }
            if (cons_side_inner_Rfork)
            {
                innerRForkSpeedController.Enable = false;
                innerRForkSpeedController.LockAtZeroSpeed = false;
                innerRForkLockController.Enable = true;
                innerRForkLockController.Position = 0f;
            }

            if (cons_side_outer_Lfork)
            {
                outerLForkSpeedController.Enable = false;
                outerLForkSpeedController.LockAtZeroSpeed = false;
                outerLForkLockController.Enable = true;
                outerLForkLockController.Position = 0f;
            }

            if (cons_side_outer_Rfork)
            {
                outerRForkSpeedController.Enable = false;
                outerRForkSpeedController.LockAtZeroSpeed = false;
                outerRForkLockController.Enable = true;
                outerRForkLockController.Position = 0f;
            }

            yield return new WaitForSeconds(_trimTime);

            // On the next OnUpdate, joints without a command are re-locked at whatever position
            // they reached.
            _isTrimming = false;
        }

        /// <summary>
        /// Raising is allowed only when the RPM force cap exceeds the measured lift force times
        /// factor; lowering is capped by maxForce. A blocked or absent command locks the lift where
        /// it is.
        /// </summary>
        protected virtual void setLifterSpeed()
        {
            bool blockMax = cons_lift.GetCurrentAngle() > liftRangeController.Range.Max - endOfRunThresholdMeters;
            bool blockMin = cons_lift.GetCurrentAngle() < liftRangeController.Range.Min + endOfRunThresholdMeters;

            // Fresh vectors, so this read leaves the vectors used by the mass estimate untouched.
            agx.Vec3 forceVector = new agx.Vec3();
            agx.Vec3 torqueVector = new agx.Vec3();

            cons_lift.Native.getLastForce(0, ref forceVector, ref torqueVector);
            float totalForce = (float) forceVector.y;

            bool pushed = false;
            // Example: a cap of 10000 against 7000 × 1.2 = 8400 sets pushed; a force of 9000 gives
            // 10800, so pushed stays false.
            if(currentMaxForcePerRPM > totalForce * factor)
                pushed = true;
            
            if (engineOn && ((NormalizedLifterSpeedCmd > 0 && !blockMax) || (NormalizedLifterSpeedCmd < 0 && !blockMin)))
            {
                liftLockController.Enable = false;
                liftSpeedController.Enable = true;
                liftSpeedController.LockAtZeroSpeed = false;

                // Speed grows with RPM over MinRpm and is clamped to speedLift..2×speedLift. With
                // speedLift 0.3, rpm 1500 and MinRpm 800 give 0.5625; rpm 2000 gives 0.75, clamped
                // to 0.6.
                float speed = Mathf.Clamp(speedLift * _powerTrainAGX.Rpm() / _powerTrainAGX.MinRpm, speedLift, 2 * speedLift);
                
                liftSpeedController.Speed = NormalizedLifterSpeedCmd * speed * HydraulicEffectiveness;
                // When raising without enough force, LockElevator overrides the speed just set,
                // zeroing it and pinning the current height.
                if (NormalizedLifterSpeedCmd > 0)
                {
                    if (pushed)
                        liftSpeedController.ForceRange = new RangeReal(-4000f, currentMaxForcePerRPM);
                    else
                        LockElevator();
                }
                else
                    liftSpeedController.ForceRange = new RangeReal(-4000f, maxForce);
                
                // Lowering always counts as active; raising counts only when pushed.
                lifterActive = NormalizedLifterSpeedCmd < 0 || pushed;
            }
            else
                LockElevator();
        }

        private void SetTiltSpeed()
        {
            // The tilt angle is in radians, so the degree margin is converted first; 1 degree is
            // about 0.01745 rad.
            bool blockMax = cons_tilt.GetCurrentAngle() > tiltRangeController.Range.Max - agx.agxSWIG.degreesToRadians(endOfRunThresholdDegrees);
            bool blockMin = cons_tilt.GetCurrentAngle() < tiltRangeController.Range.Min + agx.agxSWIG.degreesToRadians(endOfRunThresholdDegrees);
            if (engineOn && ((NormalizedTiltSpeedCmd > 0 && !blockMax) || (NormalizedTiltSpeedCmd < 0 && !blockMin)))
            {
                // Only the speed and the lock flag change here; the speed controller is left
                // enabled by LockColumn.
                tiltSpeedController.Speed = speedTilt * NormalizedTiltSpeedCmd * HydraulicEffectiveness;
                tiltSpeedController.LockAtZeroSpeed = false;
                tiltLockController.Enable = false;
                tilterActive = true;
            }
            else
                LockColumn();
        }

        private void SetSideSpeed()
        {
            bool blockMax = cons_side.GetCurrentAngle() > sideRangeController.Range.Max- endOfRunThresholdMeters;
            bool blockMin = cons_side.GetCurrentAngle() < sideRangeController.Range.Min + endOfRunThresholdMeters;
            // A side lock from SetSideLocked holds the side shift even when a command is given.
            if (engineOn && !_isSideLocked && ((NormalizedSideSpeedCmd > 0 && !blockMax) || (NormalizedSideSpeedCmd < 0 && !blockMin)))
            {
                sideSpeedController.Speed = speedSide * NormalizedSideSpeedCmd * HydraulicEffectiveness;
                sideSpeedController.LockAtZeroSpeed = false;
                sideLockController.Enable = false;
                siderActive = true;
            }
            else
                LockSide();
        }

        /// <summary>
        /// Sequences the double fork for one command: the inner pair moves first, the outer pair
        /// follows once the inner pair reaches its limit, and everything is held when both pairs
        /// are at the end or no command is given.
        /// </summary>
        private void SetDoubleForkSpeed()
        {
            // A pair counts as being at a limit only when both its left and right constraints are
            // past the margin.
            bool blockMaxFL = cons_side_inner_Lfork.GetCurrentAngle() >
                              innerLForkRangeController.Range.Max - endOfRunThresholdMeters &&
                              cons_side_inner_Rfork.GetCurrentAngle() >
                              innerRForkRangeController.Range.Max - endOfRunThresholdMeters;
            bool blockMinFL = cons_side_inner_Lfork.GetCurrentAngle() <
                              innerLForkRangeController.Range.Min + endOfRunThresholdMeters &&
                              cons_side_inner_Rfork.GetCurrentAngle() <
                              innerRForkRangeController.Range.Min + endOfRunThresholdMeters;
            bool blockMaxFR = cons_side_outer_Lfork.GetCurrentAngle() >
                              outerLForkRangeController.Range.Max - endOfRunThresholdMeters &&
                              cons_side_outer_Rfork.GetCurrentAngle() >
                              outerRForkRangeController.Range.Max - endOfRunThresholdMeters;
            bool blockMinFR = cons_side_outer_Lfork.GetCurrentAngle() <
                              outerLForkRangeController.Range.Min + endOfRunThresholdMeters &&
                              cons_side_outer_Rfork.GetCurrentAngle() <
                              outerRForkRangeController.Range.Min + endOfRunThresholdMeters;

            if (engineOn && NormalizedOpenForkSpeedCmd != 0)
            {
                // The inner pair moves first, in either direction.
                if ((NormalizedOpenForkSpeedCmd > 0 && !blockMaxFL) ||
                    (NormalizedOpenForkSpeedCmd < 0 && !blockMinFL))
                {
                    MoveInnerFork();
                }

                // The outer pair moves only once the inner pair is at its limit in the commanded
                // direction. While the inner pair is still moving, the outer pair keeps whatever
                // controller state it last had.
                if ((NormalizedOpenForkSpeedCmd > 0 && blockMaxFL && !blockMaxFR) ||
                    (NormalizedOpenForkSpeedCmd < 0 && blockMinFL && !blockMinFR))
                {
                    MoveOuterFork();
                }

                // Both pairs are at the end in the commanded direction, so all four constraints
                // are held.
                if ((blockMinFL && blockMinFR && NormalizedOpenForkSpeedCmd < 0) ||
                    (blockMaxFL && blockMaxFR && NormalizedOpenForkSpeedCmd > 0))
                {
                    LockDoubleFork();
                    return;
                }
            }
            else
                LockDoubleFork();
        }

        /// <summary>
        /// Both inner forks get the same speed, so they move together.
        /// </summary>
        private void MoveInnerFork()
        {
            innerLForkSpeedController.Speed =
                speedSide * NormalizedOpenForkSpeedCmd * HydraulicEffectiveness;
            innerLForkSpeedController.LockAtZeroSpeed = false;
            innerLForkLockController.Enable = false;

            innerRForkSpeedController.Speed =
                speedSide * NormalizedOpenForkSpeedCmd * HydraulicEffectiveness;
            innerRForkSpeedController.LockAtZeroSpeed = false;
            innerRForkLockController.Enable = false;
        }

        /// <summary>
        /// Both outer forks get the same speed, so they move together.
        /// </summary>
        private void MoveOuterFork()
        {
            outerLForkSpeedController.Speed =
                speedSide * NormalizedOpenForkSpeedCmd * HydraulicEffectiveness;
            outerLForkSpeedController.LockAtZeroSpeed = false;
            outerLForkLockController.Enable = false;

            outerRForkSpeedController.Speed =
                speedSide * NormalizedOpenForkSpeedCmd * HydraulicEffectiveness;
            outerRForkSpeedController.LockAtZeroSpeed = false;
            outerRForkLockController.Enable = false;
        }

        /// <summary>
        /// The shift constraint is optional; with none assigned, this does nothing.
        /// </summary>
        private void SetShiftSpeed()
        {
            if (cons_shift != null)
            {
                bool blockMax = cons_shift.GetCurrentAngle() > shiftRangeController.Range.Max - endOfRunThresholdMeters;
                bool blockMin = cons_shift.GetCurrentAngle() < shiftRangeController.Range.Min + endOfRunThresholdMeters;
                if (engineOn && ((NormalizedShiftSpeedCmd > 0 && !blockMax) || (NormalizedShiftSpeedCmd < 0 && !blockMin)))
                {
                    shiftSpeedController.Speed = speedShift * NormalizedShiftSpeedCmd * HydraulicEffectiveness;
                    shiftSpeedController.LockAtZeroSpeed = false;
                    shiftLockController.Enable = false;
                    shifterActive = true;
                }
                else
                    LockShift();
            }
        }

        #region Locks & Brakes
        
        /// <summary>
        /// Holds the lift with a zero target speed and LockAtZeroSpeed, plus a lock at the current
        /// position, so the joint stays where it stopped instead of moving back to an older lock
        /// target.
        /// </summary>
        protected void LockElevator()
        {
            liftSpeedController.Speed = 0f;
            liftSpeedController.LockAtZeroSpeed = true;
            liftLockController.Position = cons_lift.GetCurrentAngle();
            liftLockController.Enable = true;
            liftSpeedController.Enable = true;
            lifterActive = false;
        }

        /// <summary>
        /// Holds the tilt joint at its current angle, the same way LockElevator holds the lift.
        /// </summary>
        private void LockColumn()
        {
            tiltSpeedController.Enable = true;
            tiltSpeedController.Speed = 0f;
            tiltSpeedController.LockAtZeroSpeed = true;
            tiltLockController.Enable = true;
            tiltLockController.Position = cons_tilt.GetCurrentAngle();
            tilterActive = false;
        }
        
        /// <summary>
        /// Holds the side shift at its current position; does nothing without a side constraint.
        /// </summary>
        private void LockSide()
        {
            if (cons_side != null)
            {
                sideSpeedController.Enable = true;
                sideSpeedController.Speed = 0f;
                sideSpeedController.LockAtZeroSpeed = true;
                sideLockController.Enable = true;
                sideLockController.Position = cons_side.GetCurrentAngle();
                siderActive = false;
            }
        }

        /// <summary>
        /// Holds the shift joint at its current position; does nothing without a shift constraint.
        /// </summary>
        private void LockShift()
        {
            if (cons_shift != null)
            {
                shiftSpeedController.Enable = true;
                shiftSpeedController.Speed = 0f;
                shiftSpeedController.LockAtZeroSpeed = true;
                shiftLockController.Enable = true;
                shiftLockController.Position = cons_shift.GetCurrentAngle();
                shifterActive = false;
            }
        }

        /// <summary>
        /// Holds all four fork constraints at their current positions; requires every fork
        /// constraint to be assigned.
        /// </summary>
        private void LockDoubleFork()
        {
            outerLForkSpeedController.Enable = true;
            outerLForkSpeedController.Speed = 0f;
            outerLForkSpeedController.LockAtZeroSpeed = true;
            outerLForkLockController.Enable = true;
            outerLForkLockController.Position = cons_side_outer_Lfork.GetCurrentAngle();

            outerRForkSpeedController.Enable = true;
            outerRForkSpeedController.Speed = 0f;
            outerRForkSpeedController.LockAtZeroSpeed = true;
            outerRForkLockController.Enable = true;
            outerRForkLockController.Position = cons_side_outer_Rfork.GetCurrentAngle();
            
            innerLForkSpeedController.Enable = true;
            innerLForkSpeedController.Speed = 0f;
            innerLForkSpeedController.LockAtZeroSpeed = true;
            innerLForkLockController.Enable = true;
            innerLForkLockController.Position = cons_side_inner_Lfork.GetCurrentAngle();

            innerRForkSpeedController.Enable = true;
            innerRForkSpeedController.Speed = 0f;
            innerRForkSpeedController.LockAtZeroSpeed = true;
            innerRForkLockController.Enable = true;
            innerRForkLockController.Position = cons_side_inner_Rfork.GetCurrentAngle();
        }
        
        #endregion

        /// <summary>
        /// Resets the filter with a new step count, which also resets its held value to zero.
        /// </summary>
        public void SetMassSteps(int liftSteps)
        {
            _smoothing.Set(0, liftSteps);
        }

        /// <summary>
        /// When false, the filter passes each mass value through unchanged.
        /// </summary>
        public void SetMassEnable(bool liftEnableMassFilter)
        {
            _smoothing.Enabled = liftEnableMassFilter;
        }

        /// <summary>
        /// Forwards a collision report to subscribers without changing any state.
        /// </summary>
        public void NotifyCollision(GameObject collisionSource, agxCollide.GeometryContact geometryContact, Tags[] tags)
        {
            OnForkCollision?.Invoke(collisionSource, geometryContact, tags);
        }

        /// <summary>
        /// The flag is set before the event is raised, so handlers see the new value.
        /// </summary>
        public void NotifyTouchingGround(GameObject collisionSource)
        {
            IsTouchingGround = true;
            OnForkTouchingGround?.Invoke(collisionSource);
        }

        public void NotifyIsNotTouchingGround()
        {
            IsTouchingGround = false;
            OnForkIsNotTouchingGround?.Invoke();
        }

        public void SetForkSeparation(int _index)
        {
        }

        /// <summary>
        /// Read by SetSideSpeed on every update.
        /// </summary>
        public void SetSideLocked(bool isLocked)
        {
            _isSideLocked = isLocked;
        }

        /// <summary>
        /// OnUpdate honors this flag except while spawning.
        /// </summary>
        public void LockAnyMovement(bool islock)
        {
            _isMovementLocked = islock;
        }

        private void SaveRanges()
        {
        }
        
        /// <summary>
        /// Forwards pallet load and unload reports to subscribers; the mass estimate is not
        /// affected by these calls.
        /// </summary>
        public void NotifyIsPalletLoaded(GameObject loadedPallet)
        {
            this.OnPalletLoad?.Invoke(loadedPallet);
        }
        
        public void NotifyIsPalletUnloaded(GameObject unloadedPallet)
        {
            this.OnPalletUnload?.Invoke(unloadedPallet);
        }
    }
}
