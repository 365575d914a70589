/*
 * Builds forklifts in the test scene and checks how FFLiftAGX and its helpers drive mast joints,
 * read the load mass and raise fork events. NewForklift returns a vehicle with a lifter, four mast
 * joints and a power train. Tests set normalized commands, joint angles or forces, step the engine
 * loop, then read the TargetSpeedController and LockController on each joint. A joint counts as
 * held when its lock is on and its drive sits at zero speed with LockAtZeroSpeed set. Later tests
 * cover the electric lift, dead-man and emergency-stop actuation, the inching pedal and the
 * steering axles.
 */
using System.Collections.Generic;
using AGXUnity;
using QuanevexCommon.VO;
using UnityEngine;
using VehicleDynamics.AGX;
using VehiclePhysics;
using Xunit;

namespace VehicleDynamics.Tests
{
    public class ForkliftTests
    {
        /// <summary>
        /// Same value as agx.agxSWIG.GRAVITY_ACCELERATION, so the forces below divide back to the
        /// masses they were built from.
        /// </summary>
        private const float Gravity = 9.80665f;

        private static T NewForklift<T>() where T : FFLiftAGX, new()
        {
            Vehicle vehicle = Scene.NewVehicle<VehicleBase>();
            T lifter = vehicle.gameObject.AddComponent<T>();
            // The range-end tests read these joints' limits as lift 0 to 3, tilt ±0.2, side ±0.1
            // and shift 0 to 0.5.
            lifter.cons_lift = Scene.AddJoint(vehicle, 0f, 3f);
            lifter.cons_tilt = Scene.AddJoint(vehicle, -0.2f, 0.2f);
            lifter.cons_side = Scene.AddJoint(vehicle, -0.1f, 0.1f);
            lifter.cons_shift = Scene.AddJoint(vehicle, 0f, 0.5f);
            // Throttle on this power train scales lift speed, so every forklift here gets one.
            vehicle.gameObject.AddComponent<PowerTrainAGX>();
            return lifter;
        }

        private static TargetSpeedController Drive(Constraint joint)
        {
            return joint.GetController<TargetSpeedController>();
        }

        private static LockController Lock(Constraint joint)
        {
            return joint.GetController<LockController>();
        }

        /// <summary>
        /// The state every stopped joint is expected to reach: lock engaged and drive idling at 0
        /// with LockAtZeroSpeed.
        /// </summary>
        private static bool IsHeld(Constraint joint)
        {
            return Lock(joint).Enable && Drive(joint).Speed == 0f && Drive(joint).LockAtZeroSpeed;
        }

        [Fact]
        public void Mast_FollowsCommands_WithLiftSpeedScaledByRpm()
        {
            FFLiftAGX lifter = NewForklift<FFLiftAGX>();
            ExtensibleArm arm = Scene.AddChild<ExtensibleArm>(lifter, "Column");
            // The column arm starts at y 0.5; the test expects it to end at 0.5 plus the lift
            // angle.
            arm.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            lifter.columnArmsHolder = arm.gameObject;
            lifter.cons_shift.CurrentAngle = 0.2f;
            lifter.NormalizedLifterSpeedCmd = 1f;
            lifter.NormalizedTiltSpeedCmd = 1f;
            lifter.NormalizedSideSpeedCmd = -1f;
            lifter.NormalizedShiftSpeedCmd = 0.5f;
            EngineLoop.Step();

            // At idle a full lift command gives 0.3; tilt, side and shift give 0.2 per full
            // command, so shift at 0.5 gives 0.1.
            Assert.Equal(0.3f, Drive(lifter.cons_lift).Speed, 4);
            Assert.False(Lock(lifter.cons_lift).Enable);
            Assert.Equal(0.2f, Drive(lifter.cons_tilt).Speed, 4);
            Assert.Equal(-0.2f, Drive(lifter.cons_side).Speed, 4);
            Assert.Equal(0.1f, Drive(lifter.cons_shift).Speed, 4);
            Assert.True(lifter.IsLifting && lifter.IsTiltActive && lifter.IsSideActive && lifter.IsShiftActive);

            // Full throttle doubles the lift speed from 0.3 to 0.6.
            lifter.GetComponent<PowerTrainAGX>().NormalizedThrottle = 1f;
            EngineLoop.Step();
            Assert.Equal(0.6f, Drive(lifter.cons_lift).Speed, 4);

            lifter.NormalizedLifterSpeedCmd = 0f;
            lifter.NormalizedTiltSpeedCmd = 0f;
            // With the commands at 0 the joints lock where they stand: lift lock position 1.5, and
            // arm y 0.5 + 1.5 = 2.
            lifter.cons_lift.CurrentAngle = 1.5f;
            EngineLoop.Step();
            Assert.True(IsHeld(lifter.cons_lift));
            Assert.Equal(1.5f, Lock(lifter.cons_lift).Position);
            Assert.Equal(2f, arm.transform.localPosition.y, 4);
            Assert.True(IsHeld(lifter.cons_tilt));
            Assert.False(lifter.IsLifting);
        }

        [Fact]
        public void Mast_StopsShortOfRangeEnds()
        {
            FFLiftAGX lifter = NewForklift<FFLiftAGX>();
            // Each joint sits just inside the end it is driven toward: lift 0.004 below 3, tilt
            // 0.01 above -0.2, side 0.004 below 0.1, shift 0.004 above 0; all four must hold
            // instead of moving.
            lifter.cons_lift.CurrentAngle = 2.996f;
            lifter.cons_tilt.CurrentAngle = -0.2f + 0.01f;
            lifter.cons_side.CurrentAngle = 0.096f;
            lifter.cons_shift.CurrentAngle = 0.004f;
            lifter.NormalizedLifterSpeedCmd = 1f;
            lifter.NormalizedTiltSpeedCmd = -1f;
            lifter.NormalizedSideSpeedCmd = 1f;
            lifter.NormalizedShiftSpeedCmd = -1f;
            EngineLoop.Step();

            Assert.True(IsHeld(lifter.cons_lift));
            Assert.True(IsHeld(lifter.cons_tilt));
            Assert.True(IsHeld(lifter.cons_side));
            Assert.True(IsHeld(lifter.cons_shift));

            // Reversed commands move away from the end and are obeyed at normal speed.
            lifter.NormalizedLifterSpeedCmd = -1f;
            lifter.NormalizedTiltSpeedCmd = 1f;
            EngineLoop.Step();
            Assert.Equal(-0.3f, Drive(lifter.cons_lift).Speed, 4);
            Assert.Equal(0.2f, Drive(lifter.cons_tilt).Speed, 4);
        }

        [Fact]
        public void Mast_HoldsHeavyLoadAtIdle_LiftsItAtFullThrottle()
        {
            FFLiftAGX lifter = NewForklift<FFLiftAGX>();
            // A force of 10000 is too much for the idle lift, so the up command is held rather
            // than driven.
            lifter.cons_lift.LastForce = new agx.Vec3(0, 10000, 0);
            lifter.NormalizedLifterSpeedCmd = 1f;
            EngineLoop.Step();
            Assert.True(IsHeld(lifter.cons_lift));

            // At full throttle the same load lifts, at 0.6 with an upper force limit of 20000.
            lifter.GetComponent<PowerTrainAGX>().NormalizedThrottle = 1f;
            EngineLoop.Step();
            Assert.Equal(0.6f, Drive(lifter.cons_lift).Speed, 4);
            Assert.Equal(20000f, Drive(lifter.cons_lift).ForceRange.Max);

            // Lowering at idle from mid-range runs at -0.3 with a lower force limit of -4000.
            lifter.GetComponent<PowerTrainAGX>().NormalizedThrottle = 0f;
            lifter.cons_lift.CurrentAngle = 1f;
            lifter.NormalizedLifterSpeedCmd = -1f;
            EngineLoop.Step();
            Assert.Equal(-0.3f, Drive(lifter.cons_lift).Speed, 4);
            Assert.Equal(-4000f, Drive(lifter.cons_lift).ForceRange.Min);
        }

        [Fact]
        public void MassLoaded_ReadsSteadyForceLessIgnoredBodies()
        {
            FFLiftAGX lifter = NewForklift<FFLiftAGX>();
            // The fork's 250 is subtracted from the reading: 1250.5 × g gives 1250.5, less 250 is
            // 1000.5, shown as 1000.
            RigidBody fork = Scene.AddChild<RigidBody>(lifter, "Fork");
            fork.MassProperties.Mass.UserValue = 250f;
            lifter.agxRigidBodyMassIgnoreList = new List<RigidBody> { fork };
            lifter.cons_lift.LastForce = new agx.Vec3(0, 1250.5 * Gravity, 0);
            // After 10 steps there is no reading yet; by 20 steps the value is published.
            EngineLoop.Step(10);
            Assert.Equal(0f, lifter.MassLoaded);
            EngineLoop.Step(10);
            Assert.Equal(1000f, lifter.MassLoaded);

            // Moving the joint and raising the force changes nothing for the next 10 steps; by 20
            // the new 2250.5 - 250 = 2000.5 reads as 2000.
            lifter.cons_lift.CurrentSpeed = 0.1f;
            lifter.cons_lift.LastForce = new agx.Vec3(0, 2250.5 * Gravity, 0);
            EngineLoop.Step(10);
            Assert.Equal(1000f, lifter.MassLoaded);
            EngineLoop.Step(10);
            Assert.Equal(2000f, lifter.MassLoaded);
        }

        [Fact]
        public void MassLoaded_StepFilterPublishesEveryStepsSeconds()
        {
            FFLiftAGX lifter = NewForklift<FFLiftAGX>();
            // With the filter on and Steps at 2, 100 steps (exactly 2 s at 0.02 s a step) show
            // nothing; 5 more and 1000.5 reads as 1000.
            lifter.EnableMassFilter = true;
            lifter.Steps = 2;
            lifter.cons_lift.LastForce = new agx.Vec3(0, 1000.5 * Gravity, 0);
            EngineLoop.Step(100);
            Assert.Equal(0f, lifter.MassLoaded);
            EngineLoop.Step(5);
            Assert.Equal(1000f, lifter.MassLoaded);
        }

        [Fact]
        public void Spawn_TrimsEveryMastJointToZeroForOneSecond()
        {
            FFLiftAGX lifter = NewForklift<FFLiftAGX>();
            Vehicle vehicle = lifter.GetComponent<Vehicle>();
            EngineLoop.Step();
            lifter.cons_lift.CurrentAngle = 1f;
            lifter.NormalizedLifterSpeedCmd = 1f;
            // Spawn moves the vehicle at once, before any step runs.
            vehicle.StartCoroutine(vehicle.Spawn(new Vector3(5f, 0f, 0f), Quaternion.identity));
            Assert.Equal(5f, vehicle.transform.position.x);
            EngineLoop.Step(2);

            // Two steps in, every mast joint has its drive off and its lock at 0, even the lift
            // that was at 1 under a lift command.
            foreach (Constraint joint in new[] { lifter.cons_lift, lifter.cons_tilt, lifter.cons_side, lifter.cons_shift })
            {
                Assert.False(Drive(joint).Enable);
                Assert.True(Lock(joint).Enable);
                Assert.Equal(0f, Lock(joint).Position);
            }
            // At 47 steps (0.94 s) the lift is still locked; by 57 (1.14 s) its drive is back and
            // the lock released.
            EngineLoop.Step(45);
            Assert.False(Drive(lifter.cons_lift).Enable);
            EngineLoop.Step(10);
            Assert.True(Drive(lifter.cons_lift).Enable);
            Assert.False(Lock(lifter.cons_lift).Enable);
        }

        [Fact]
        public void DoubleFork_OpensInnerPairFirst_ThenOuterPair()
        {
            FFLiftAGX lifter = NewForklift<FFLiftAGX>();
            Component vehicle = lifter.GetComponent<Vehicle>();
            // Four fork joints, each ranging 0 to 0.2.
            Constraint innerL = lifter.cons_side_inner_Lfork = Scene.AddJoint(vehicle, 0f, 0.2f);
            Constraint innerR = lifter.cons_side_inner_Rfork = Scene.AddJoint(vehicle, 0f, 0.2f);
            Constraint outerL = lifter.cons_side_outer_Lfork = Scene.AddJoint(vehicle, 0f, 0.2f);
            Constraint outerR = lifter.cons_side_outer_Rfork = Scene.AddJoint(vehicle, 0f, 0.2f);
            EngineLoop.Step();
            // An open command drives the inner pair first, at 0.2, while the outer pair stays
            // held.
            lifter.NormalizedOpenForkSpeedCmd = 1f;
            EngineLoop.Step();
            Assert.Equal(0.2f, Drive(innerL).Speed, 4);
            Assert.False(Lock(innerR).Enable);
            Assert.True(IsHeld(outerL) && IsHeld(outerR));

            // Once both inner joints reach 0.2 the outer pair opens.
            innerL.CurrentAngle = innerR.CurrentAngle = 0.2f;
            EngineLoop.Step();
            Assert.Equal(0.2f, Drive(outerR).Speed, 4);
            Assert.False(Lock(outerL).Enable);

            // With all four at 0.2, every fork joint holds.
            outerL.CurrentAngle = outerR.CurrentAngle = 0.2f;
            EngineLoop.Step();
            Assert.True(IsHeld(innerL) && IsHeld(innerR) && IsHeld(outerL) && IsHeld(outerR));
        }

        [Fact]
        public void ForkEvents_ReachSubscribers_AndTrackGroundContact()
        {
            FFLiftAGX lifter = NewForklift<FFLiftAGX>();
            GameObject pallet = new GameObject("Pallet");
            List<string> events = new List<string>();
            // Each handler logs its event, so order and arguments are compared in one assertion.
            lifter.OnForkCollision += (source, contact, tags) => events.Add("collision " + source.name + " " + tags[0]);
            lifter.OnForkTouchingGround += source => events.Add("ground " + lifter.IsTouchingGround);
            lifter.OnForkIsNotTouchingGround += () => events.Add("up " + lifter.IsTouchingGround);
            lifter.OnPalletLoad += loaded => events.Add("load " + loaded.name);
            lifter.OnPalletUnload += unloaded => events.Add("unload " + unloaded.name);

            lifter.NotifyCollision(pallet, new agxCollide.GeometryContact(), new[] { Tags.Pallet });
            lifter.NotifyTouchingGround(pallet);
            lifter.NotifyIsNotTouchingGround();
            lifter.NotifyIsPalletLoaded(pallet);
            lifter.NotifyIsPalletUnloaded(pallet);

            // Events arrive in call order, and IsTouchingGround is already true inside the ground
            // handler and already false inside the not-touching one.
            Assert.Equal(new[] { "collision Pallet Pallet", "ground True", "up False", "load Pallet", "unload Pallet" }, events);
        }

        [Fact]
        public void ElectricLift_LiftsAnyLoadUpToItsEnd()
        {
            FFElectricLiftAGX lifter = NewForklift<FFElectricLiftAGX>();
            // A force of 100000 does not stop the electric lift: with no throttle set it moves at
            // 0.3 with a limit of 20000.
            lifter.cons_lift.LastForce = new agx.Vec3(0, 100000, 0);
            lifter.NormalizedLifterSpeedCmd = 1f;
            EngineLoop.Step();
            Assert.Equal(0.3f, Drive(lifter.cons_lift).Speed, 4);
            Assert.Equal(20000f, Drive(lifter.cons_lift).ForceRange.Max);

            // It still holds just short of the top, 0.004 below 3.
            lifter.cons_lift.CurrentAngle = 2.996f;
            EngineLoop.Step();
            Assert.True(IsHeld(lifter.cons_lift));
        }

        [Fact]
        public void EngineActuator_DeadManHoldsMastAndOpensClutch_EmergencyStopAlsoCutsPower()
        {
            FFLiftAGX lifter = NewForklift<FFLiftAGX>();
            ClutchSystemAGX clutch = lifter.gameObject.AddComponent<ClutchSystemAGX>();
            DeadMan deadMan = lifter.gameObject.AddComponent<DeadMan>();
            EmergencyStopDevice emergencyStop = lifter.gameObject.AddComponent<EmergencyStopDevice>();
            lifter.gameObject.AddComponent<LFEngineActuator>();
            PowerTrainAGX powerTrain = lifter.GetComponent<PowerTrainAGX>();
            lifter.NormalizedLifterSpeedCmd = 1f;
            lifter.NormalizedSideSpeedCmd = 1f;
            // Dead man engaged: lift and side hold and the clutch opens to 0, but power stays on.
            deadMan.IsDead = true;
            EngineLoop.Step(2);
            Assert.True(IsHeld(lifter.cons_lift) && IsHeld(lifter.cons_side));
            Assert.Equal(0f, clutch.NormalizedClutch);
            Assert.True(powerTrain.PowerTrainEnabled);

            // Released, the clutch closes to 1 and lifting resumes.
            deadMan.IsDead = false;
            EngineLoop.Step(2);
            Assert.Equal(1f, clutch.NormalizedClutch);
            Assert.True(lifter.IsLifting);

            // Emergency stop holds the mast, opens the clutch and also disables the power train.
            emergencyStop.Stopped = true;
            EngineLoop.Step(2);
            Assert.True(IsHeld(lifter.cons_lift));
            Assert.Equal(0f, clutch.NormalizedClutch);
            Assert.False(powerTrain.PowerTrainEnabled);
        }

        [Fact]
        public void SideLock_HoldsSideShiftOnly()
        {
            FFLiftAGX lifter = NewForklift<FFLiftAGX>();
            lifter.NormalizedLifterSpeedCmd = 1f;
            lifter.NormalizedSideSpeedCmd = 1f;
            // Side lock holds only the side joint; lifting goes on.
            lifter.SetSideLocked(true);
            EngineLoop.Step();
            Assert.True(IsHeld(lifter.cons_side));
            Assert.True(lifter.IsLifting);

            lifter.SetSideLocked(false);
            EngineLoop.Step();
            Assert.True(lifter.IsSideActive);
        }

        [Fact]
        public void InchingPedal_OpensClutch()
        {
            Vehicle vehicle = Scene.NewVehicle<VehicleBase>();
            ClutchSystemAGX clutch = vehicle.gameObject.AddComponent<ClutchSystemAGX>();
            InchingPedal pedal = vehicle.gameObject.AddComponent<InchingPedal>();
            // Clutch is 1 minus the pedal: 0.75 gives 0.25.
            pedal.InchingPedalValue = 0.75f;
            EngineLoop.Step();
            Assert.Equal(0.25f, clutch.NormalizedClutch);
        }

        [Fact]
        public void Steering_DrivesWheelLocks_WithAndWithoutAckerman()
        {
            Vehicle vehicle = Scene.NewVehicle<VehicleBase>();
            SteerAxleAGX plain = Scene.AddChild<SteerAxleAGX>(vehicle, "Plain");
            plain.angleLeftWheels = Scene.AddJoint(vehicle, -1f, 1f);
            plain.angleRightWheels = Scene.AddJoint(vehicle, -1f, 1f);
            SteerAxleAGX ackermann = Scene.AddChild<SteerAxleAGX>(vehicle, "Ackermann");
            ackermann.angleLeftWheels = Scene.AddJoint(vehicle, -1f, 1f);
            ackermann.angleRightWheels = Scene.AddJoint(vehicle, -1f, 1f);
            ackermann.ackerman = Scene.AddChild<AckermanAngle>(vehicle, "Geometry");
            ackermann.ackerman.maxRadIntWheel = 0.6f;
            SteerSingleWheelAGX single = Scene.AddChild<SteerSingleWheelAGX>(vehicle, "Single");
            single.constraintDirection = Scene.AddJoint(vehicle, -2f, 2f);
            single.turnFactor = -1f;
            // Half steer on all three assemblies in one step.
            plain.NormalizedSteer = ackermann.NormalizedSteer = single.NormalizedSteer = 0.5f;
            EngineLoop.Step();

            // Outer wheel angle at full steer, 27.011 degrees in radians; half steer gives half of
            // it.
            float outer = Mathf.Deg2Rad * 27.011f;
            // Plain axle: both wheels at 0.5236 rad (30 degrees).
            Assert.Equal(0.5236f, Lock(plain.angleLeftWheels).Position, 3);
            Assert.Equal(0.5236f, Lock(plain.angleRightWheels).Position, 3);
            // Ackermann with positive steer: left is the inner wheel at 0.5 × 0.6 = 0.3, right the
            // outer.
            Assert.Equal(0.3f, Lock(ackermann.angleLeftWheels).Position, 3);
            Assert.Equal(0.5f * outer, Lock(ackermann.angleRightWheels).Position, 3);
            // turnFactor -1 flips the single wheel: 0.5 steer gives -0.7854 rad (-45 degrees).
            Assert.Equal(-0.7854f, Lock(single.constraintDirection).Position, 3);

            // Negative steer swaps the roles: left becomes the outer wheel and right the inner, at
            // -0.3.
            ackermann.NormalizedSteer = -0.5f;
            EngineLoop.Step();
            Assert.Equal(-0.5f * outer, Lock(ackermann.angleLeftWheels).Position, 3);
            Assert.Equal(-0.3f, Lock(ackermann.angleRightWheels).Position, 3);

            // With Effectiveness 0.5, a steer of 0 leaves the plain axle at its earlier 0.5236
            // after one step.
            plain.Effectiveness = 0.5f;
            plain.NormalizedSteer = 0f;
            EngineLoop.Step();
            Assert.Equal(0.5236f, Lock(plain.angleLeftWheels).Position, 3);
        }
    }
}
