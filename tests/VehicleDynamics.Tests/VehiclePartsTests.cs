/*
 * Tests vehicle parts by building small scenes with Scene, advancing EngineLoop and comparing
 * readings against hand-worked numbers. Tests that need a vehicle start from Scene.NewVehicle,
 * which calls EngineLoop.Reset first, so earlier tests leave no objects behind. NewBackhoe,
 * NewInclinometer and NewMotorcycle build shared setups: two cargo anchors with cargo and a
 * platform, an inclinometer given its vehicle by injection, and a two-wheel vehicle with lean
 * curves. Most tests call EngineLoop.Step before reading state, because values such as the backhoe
 * interior component are asserted only after a step.
 */
using System;
using AGXUnity;
using UnityEngine;
using VehicleDynamics.AGX;
using VehiclePhysics;
using VehiclePhysics.Specialized;
using Xunit;
using Zenject;
using WheelPos = VehiclePhysics.VehicleBase.WheelPos;

namespace VehicleDynamics.Tests
{
    public class VehiclePartsTests
    {
        /// <summary>
        /// Compares vectors by the length of their difference, so each component may drift by
        /// rounding; a difference under 1e-4 passes.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-4f);
        }

        [Fact]
        public void VehiclePoseAndWheelStateFromBody()
        {
            Vehicle vehicle = Scene.NewVehicle<VehicleBase>();
            vehicle.transform.position = new Vector3(1, 2, 3);
            // Euler(0, 90, 90) turns local forward to world +X and local up to world +Z, which the
            // next asserts check.
            vehicle.transform.rotation = Quaternion.Euler(0, 90, 90);
            VehicleTransformAGX pose = new VehicleTransformAGX(vehicle.transform);
            Near(new Vector3(1, 2, 3), pose.Position);
            Near(new Vector3(1, 0, 0), pose.Forward);
            Near(new Vector3(0, 0, 1), pose.Up);
            Assert.Equal(vehicle.transform.rotation, pose.Rotation);
            // Local (0, 0, 2) lies two units along local forward, which is world +X, so the result
            // is (1, 2, 3) + (2, 0, 0) = (3, 2, 3).
            Near(new Vector3(3, 2, 3), pose.LocalToWorld(new Vector3(0, 0, 2)));

            RigidBody body = Scene.AddChild<RigidBody>(vehicle, "WheelFL");
            // The wheel state is built before the body's rotation and velocities are set, and the
            // asserts still see the new values.
            WheelStateAGX wheel = new WheelStateAGX(body);
            body.transform.localRotation = Quaternion.Euler(65, -22, 0);
            body.LinearVelocity = new Vector3(1, 0, 2);
            body.AngularVelocity = new Vector3(0, -3, -4);
            // Steer angle comes from the local Y rotation and angular position from the local X
            // rotation, both in radians.
            Assert.Equal(-22 * Mathf.Deg2Rad, wheel.steerAngle, 4);
            Assert.Equal(65 * Mathf.Deg2Rad, wheel.angularPosition, 4);
            // The magnitude of (0, -3, -4) is 5, the asserted angular speed.
            Assert.Equal(5f, wheel.angularVelocity, 4);
            Assert.Equal(new Vector3(1, 0, 2), wheel.wheelVelocity);
            Assert.Equal("WheelFL", wheel.wheelColName);
        }

        /// <summary>
        /// frontFirst only sets which of children "A" and "B" becomes the front anchor; the front
        /// one always sits at local z = 3 and the back one at z = -2. Cargo starts at mass 800.
        /// </summary>
        private static (Vehicle, CargoAnchorSwitcher front, CargoAnchorSwitcher back) NewBackhoe(bool frontFirst)
        {
            Vehicle vehicle = Scene.NewVehicle<VehicleBase>();
            vehicle.AddInteriorComponent(new WheelLoader());
            vehicle.AddInteriorComponent(new Excavator());
            CargoAnchorSwitcher first = Scene.AddChild<CargoAnchorSwitcher>(vehicle, "A");
            CargoAnchorSwitcher second = Scene.AddChild<CargoAnchorSwitcher>(vehicle, "B");
            // With frontFirst false the back anchor is the first child, so a pass shows that
            // anchors are told apart by position, not by child order.
            CargoAnchorSwitcher front = frontFirst ? first : second;
            CargoAnchorSwitcher back = frontFirst ? second : first;
            front.transform.localPosition = new Vector3(0, 1, 3);
            back.transform.localPosition = new Vector3(0, 1, -2);
            Scene.AddChild<CargoManager>(vehicle, "Cargo").CargoMass = 800;
            Scene.AddChild<BaseForcefeedbackHardwareConnection>(vehicle, "Platform");
            return (vehicle, front, back);
        }

        [Fact]
        public void BackhoeSeatSwitching()
        {
            (Vehicle vehicle, CargoAnchorSwitcher front, CargoAnchorSwitcher back) = NewBackhoe(false);
            // The backhoe is read through GetInteriorComponent only after this step; before it the
            // test makes no claim that one exists.
            EngineLoop.Step();
            BackhoeLoader backhoe = (BackhoeLoader)vehicle.GetInteriorComponent<IBackhoeLoader>();
            WheelLoader loader = vehicle.GetInteriorComponent<WheelLoader>();
            Excavator excavator = vehicle.GetInteriorComponent<Excavator>();
            CargoManager cargo = vehicle.GetComponentInChildren<CargoManager>();
            BaseForcefeedbackHardwareConnection platform = vehicle.GetComponentInChildren<BaseForcefeedbackHardwareConnection>();
            // Fresh settings objects let Assert.Same show which anchor's settings the cargo took.
            front.settings = new CargoSettings();
            back.settings = new CargoSettings();
            Assert.False(excavator.Enabled);

            // The back seat turns the excavator on and the loader arm off, moves the cargo under
            // the back anchor, takes its settings, clears the mass of 800 and inverts the platform
            // pitch.
            backhoe.SetSeatPosition(BackhoeLoader.SeatPositionType.back);
            Assert.True(excavator.Enabled);
            Assert.False(loader.ArmEnabled);
            Assert.Same(back.settings, cargo.Settings);
            Assert.Equal(0f, cargo.CargoMass);
            Assert.True(platform.InvertPitch);
            Assert.Same(back.transform, cargo.transform.parent);

            // Mass 300 is set before the switch to the front, so the zero asserted below shows
            // that each switch clears the cargo mass.
            cargo.CargoMass = 300;
            backhoe.SetSeatPosition(BackhoeLoader.SeatPositionType.front);
            Assert.False(excavator.Enabled);
            Assert.True(loader.ArmEnabled);
            Assert.Same(front.settings, cargo.Settings);
            Assert.Equal(0f, cargo.CargoMass);
            Assert.False(platform.InvertPitch);
            Assert.Same(front.transform, cargo.transform.parent);
        }

        [Fact]
        public void BulldozerIdleAndDeceleratorInputs()
        {
            Vehicle vehicle = Scene.NewVehicle<VPBulldozerController>();
            Bulldozer bulldozer = new Bulldozer();
            vehicle.AddInteriorComponent(bulldozer);
            EngineLoop.Step();
            bulldozer.SetIdleControlInput(0.25f);
            bulldozer.SetDeceleratorInput(0.6f);
            // Both stored values are the input times 10000: 0.25 gives 2500 and 0.6 gives 6000.
            Assert.Equal(2500, vehicle.VehicleBase.data.Get(0, 1));
            Assert.Equal(6000, vehicle.VehicleBase.data.Get(0, 4));
        }

        [Fact]
        public void KickstandMount()
        {
            Kickstand kickstand = new Kickstand();
            kickstand.Mount(true);
            Assert.True(kickstand.IsMounted);
            kickstand.Mount(false);
            Assert.False(kickstand.IsMounted);
        }

        private static InclinometerController NewInclinometer(Vehicle vehicle)
        {
            InclinometerController meter = Scene.AddChild<InclinometerController>(vehicle, "Meter");
            DiContainer container = new DiContainer();
            // The vehicle is bound as IVehicleService and injected into the meter, which is how
            // the meter reaches the wheels it reads.
            container.BindInstance<IVehicleService>(vehicle);
            container.Inject(meter);
            return meter;
        }

        [Fact]
        public void InclinometerSlopeGradeRollPitchRespawnSettings()
        {
            Vehicle vehicle = Scene.NewVehicle<VehicleBase>();
            VehicleBase physics = vehicle.VehicleBase;
            // Axle 0 at (y 1, z 2) and axle 2 at (y 0, z -1) give the expected values alone; the x
            // offsets and the axle 1 point at height 5 leave them unchanged.
            physics.AddWheel(0, WheelPos.Default).hit.point = new Vector3(0.5f, 1, 2);
            physics.AddWheel(1, WheelPos.Default).hit.point = new Vector3(0, 5, 0);
            physics.AddWheel(2, WheelPos.Default).hit.point = new Vector3(-0.3f, 0, -1);
            InclinometerController meter = NewInclinometer(vehicle);
            EngineLoop.Step();
            // rise 1 over run 3 after projecting onto the side plane
            Assert.Equal(18.4349f, meter.Slope, 3);
            // Grade is 100 times the tangent: 100 × 1 / 3 = 33.3333.
            Assert.Equal(33.3333f, meter.Grade, 3);

            // On the first step after the spawn starts, slope and grade read 0; one step later the
            // earlier slope comes back.
            vehicle.StartCoroutine(vehicle.Spawn(new Vector3(4, 0, 0), Quaternion.identity));
            EngineLoop.Step();
            Assert.Equal(0f, meter.Slope);
            Assert.Equal(0f, meter.Grade);
            EngineLoop.Step();
            Assert.Equal(18.4349f, meter.Slope, 3);

            // No step runs before these reads, so rolling and pitching follow the rotation set
            // just before. Z = -20 reads as rolling 20 and X = 10 as pitching -10.
            vehicle.transform.rotation = Quaternion.Euler(10, 0, -20);
            Assert.Equal(20f, meter.Rolling, 3);
            Assert.Equal(-10f, meter.Pitching, 3);
            vehicle.transform.rotation = Quaternion.Euler(-5, 0, 5);
            Assert.Equal(-5f, meter.Rolling, 3);
            Assert.Equal(5f, meter.Pitching, 3);
            // The maxima keep the largest magnitudes seen, 20 and 10, not the later -5 and 5, and
            // pitching -10 counts as 10.
            Assert.Equal(20f, meter.MaxRolling, 3);
            Assert.Equal(10f, meter.MaxPitching, 3);

            meter.ApplyParsedSettings(true);
            Assert.True(meter.IsInclinometerEnabled);
            meter.ApplyParsedSettings(false);
            Assert.False(meter.IsInclinometerEnabled);

            // A vehicle with no wheels still raises its ready event, and its slope and grade stay
            // at 0.
            Vehicle noWheels = Scene.NewVehicle<VehicleBase>();
            InclinometerController idle = NewInclinometer(noWheels);
            bool ready = false;
            noWheels.SubscribeVehicleReady(() => ready = true);
            EngineLoop.Step();
            Assert.True(ready);
            Assert.Equal(0f, idle.Slope);
            Assert.Equal(0f, idle.Grade);
        }

        private static MotorcycleLeanWorkarround NewMotorcycle(out Vehicle vehicle)
        {
            vehicle = Scene.NewVehicle<VPTwoWheelController>();
            vehicle.gameObject.AddComponent<Rigidbody>();
            vehicle.VehicleBase.AddWheel(0, WheelPos.Default);
            vehicle.VehicleBase.AddWheel(1, WheelPos.Default);
            MotorcycleLeanWorkarround lean = vehicle.gameObject.AddComponent<MotorcycleLeanWorkarround>();
            // Both curves hold 1 across the whole input range 0 to 1.
            lean.handlebarCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
            lean.inclinationCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
            lean.frontWheel = new MotorcycleLeanWorkarround.WheelTurn();
            lean.rearWheel = new MotorcycleLeanWorkarround.WheelTurn();
            return lean;
        }

        [Fact]
        public void MotorcycleLean()
        {
            MotorcycleLeanWorkarround lean = NewMotorcycle(out Vehicle vehicle);
            VPTwoWheelController bike = (VPTwoWheelController)vehicle.VehicleBase;
            Rigidbody rb = vehicle.GetComponent<Rigidbody>();
            // A 20 degree roll about Z comes back as relative torque (0, 0, -20).
            vehicle.transform.rotation = Quaternion.Euler(0, 0, 20);
            lean.SteerInput = 0.2f;
            lean.LeanBasedOnSeatSensors = 0.5f;
            EngineLoop.Step();
            Assert.False(bike.autoEquilibrium);
            Assert.Equal(0f, bike.equilibriumFactor);
            Assert.False(bike.forceKeepVertical);
            // The first step stores the steer input as 0.2 × 10000 = 2000, with no lean added yet.
            Assert.Equal(2000, bike.data.Get(0, 0));
            Near(new Vector3(0, 0, -20), rb.LastRelativeTorque);
            Assert.Equal(0.02f, lean.LeanInput, 5);
            Assert.Equal(RigidbodyConstraints.None, rb.constraints);

            EngineLoop.Step();
            // 0.2 + lean 0.02 × 10° help / 30° full lock
            Assert.Equal(2067, bike.data.Get(0, 0));
            Assert.Equal(-0.14f, bike.wheelState[1].steerAngle, 4);

            // Five more steps freeze rotation about Z, which was None after the first step.
            EngineLoop.Step(5);
            Assert.Equal(RigidbodyConstraints.FreezeRotationZ, rb.constraints);
        }

        [Fact]
        public void EnumTranslations()
        {
            // Each enum member must translate to a member with the same name, so both enums need
            // matching member names.
            foreach (VehicleBase.VehicleSleepCriteria criteria in Enum.GetValues<VehicleBase.VehicleSleepCriteria>())
                Assert.Equal(criteria.ToString(), criteria.Translate2SleepCriteria().ToString());
            foreach (WheelPosition position in Enum.GetValues<WheelPosition>())
                Assert.Equal(position.ToString(), position.Translate2VehicleBaseWheelPos().ToString());
        }

        [Fact]
        public void BackhoeAnchorOrderFollowsLocalZ()
        {
            (Vehicle vehicle, CargoAnchorSwitcher _, CargoAnchorSwitcher back) = NewBackhoe(true);
            // A 180 degree yaw flips world Z, but the back seat still picks the anchor at local z
            // = -2.
            vehicle.transform.rotation = Quaternion.Euler(0, 180, 0);
            EngineLoop.Step();
            ((BackhoeLoader)vehicle.GetInteriorComponent<IBackhoeLoader>()).SetSeatPosition(BackhoeLoader.SeatPositionType.back);
            Assert.Same(back.transform, vehicle.GetComponentInChildren<CargoManager>().transform.parent);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BackhoeNeedsBothArms(bool loaderOnly)
        {
            Vehicle vehicle = Scene.NewVehicle<VehicleBase>();
            // With only one of the two arms added, the lookup after a step finds no backhoe.
            vehicle.AddInteriorComponent(loaderOnly ? new WheelLoader() : new Excavator());
            EngineLoop.Step();
            Assert.Null(vehicle.GetInteriorComponent<IBackhoeLoader>());
        }

        [Fact]
        public void InclinometerGradeClampOnRightWheelsOfPairedAxles()
        {
            Vehicle vehicle = Scene.NewVehicle<VehicleBase>();
            vehicle.VehicleBase.AddWheel(0, WheelPos.Left);
            // The front right hit is kept as a reference and moved later, after the meter exists;
            // the left wheels keep their default hit points.
            WheelHit front = vehicle.VehicleBase.AddWheel(0, WheelPos.Right).hit;
            vehicle.VehicleBase.AddWheel(1, WheelPos.Left);
            vehicle.VehicleBase.AddWheel(1, WheelPos.Right).hit.point = new Vector3(0, 0, -1);
            InclinometerController meter = NewInclinometer(vehicle);
            front.point = new Vector3(0, 3, 1);
            EngineLoop.Step();
            // atan(3 / 2): tan × 100 = 150 before the clamp
            Assert.Equal(56.3099f, meter.Slope, 3);
            // A grade of 150 is clamped to 60.
            Assert.Equal(60f, meter.Grade);
            front.point = new Vector3(0, -3, 1);
            EngineLoop.Step();
            // A drop of 3 over the same run of 2 gives -150, clamped to -60, so the clamp works
            // both ways.
            Assert.Equal(-60f, meter.Grade);
        }

        [Fact]
        public void MotorcycleLeanDeadzone()
        {
            MotorcycleLeanWorkarround lean = NewMotorcycle(out _);
            lean.inclinationDeadzone = 0.1f;
            lean.bodyInclinationMultiplier = 0.8f;
            // Inputs of ±0.05 fall inside the 0.1 deadzone and give 0; ±0.3 give ±0.2, so the sign
            // follows the input.
            foreach ((float input, float expected) in new[] { (0.05f, 0f), (-0.05f, 0f), (0.3f, 0.2f), (-0.3f, -0.2f) })
            {
                lean.LeanBasedOnSeatSensors = input;
                EngineLoop.Step();
                Assert.Equal(expected, lean.desiredInclination, 5);
            }
        }
    }
}
