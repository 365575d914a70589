/*
 * Checks the haul-truck auto-speed logic and the Cat798 brake pedal against a
 * VPDieselElectricController in the test scene. Build adds the brakes and an auto-speed component
 * to a new vehicle, steps once, and keeps the controller and brakes in fields that each test
 * reads. Engaged also sets a target and engages it at speed 1. PreselectionAutoSpeedMode is the
 * switch and active mode, while VPDieselElectricController.AutoSpeedMode is what the truck
 * controller runs. Some conditions pass through the controller's data cells, read and written by
 * index as they stand.
 */
using UnityEngine;
using VehiclePhysics.Specialized;
using Xunit;
using Mode = VehicleDynamics.PreselectionAutoSpeedMode;
using Physics = VehiclePhysics.Specialized.VPDieselElectricController.AutoSpeedMode;

namespace VehicleDynamics.Tests
{
    public class HaulTruckTests
    {
        /// <summary>
        /// Set by each Build call and replaced by the next, so a test that builds twice reads the
        /// newest truck.
        /// </summary>
        private VPDieselElectricController _truck;
        private Cat798Brakes _brakes;

        private T Build<T>(Mode switchMode) where T : AutoSpeedMode, new()
        {
            Vehicle v = Scene.NewVehicle<VPDieselElectricController>();
            _brakes = new Cat798Brakes();
            T autoSpeed = new T();
            v.AddInteriorComponent(_brakes);
            v.AddInteriorComponent(autoSpeed);
            // The controller is read only after this step, and the switch is set after it.
            EngineLoop.Step();
            _truck = (VPDieselElectricController)v.VehicleBase;
            autoSpeed.SetSwitch(switchMode);
            return autoSpeed;
        }

        private AutoSpeedMode Engaged(Mode preselected)
        {
            AutoSpeedMode autoSpeed = Build<AutoSpeedMode>(preselected);
            // Speed 1 lets SetSpeed engage; 0.2 is too slow, as AutoSpeedSetAndDisable shows.
            _truck.speed = 1f;
            autoSpeed.SetAccel();
            autoSpeed.SetSpeed();
            return autoSpeed;
        }

        [Fact]
        public void HaulTruckAutoSpeed_SwitchEngagesAndAccelDecelMoveTarget()
        {
            AutoSpeedMode autoSpeed = Build<AutoSpeedMode>(Mode.Cruise);
            // The Cruise switch engages at once, with a speed set already active.
            Assert.Equal(Physics.Cruise, _truck.autoSpeedMode);
            Assert.True(autoSpeed.IsSpeedSetActive);
            // Accel, accel, decel moves the target 0 → 1 → 2 → 1; one step passes it to the
            // truck's cruise speed.
            autoSpeed.SetAccel();
            autoSpeed.SetAccel();
            autoSpeed.ResDecel();
            EngineLoop.Step();
            Assert.Equal(1f, autoSpeed.TargetSpeed);
            Assert.Equal(1f, _truck.cruiseControlSpeedKph);

            // In Retarder, accel raises the target to 2 and writes only the retarder speed; cruise
            // stays at 1.
            autoSpeed.SetSwitch(Mode.Retarder);
            autoSpeed.SetAccel();
            Assert.Equal(Physics.Retarder, _truck.autoSpeedMode);
            Assert.Equal(2f, _truck.autoRetarderSpeedKph);
            Assert.Equal(1f, _truck.cruiseControlSpeedKph);
        }

        [Fact]
        public void Cat798AutoSpeed_OnlyBothModesRespondAndPedalWritesBus()
        {
            AutoSpeedModeCAT798 autoSpeed = Build<AutoSpeedModeCAT798>(Mode.BothPreselected);
            // Three accels and a decel give 2, while the truck stays Off.
            autoSpeed.SetAccel();
            autoSpeed.SetAccel();
            autoSpeed.SetAccel();
            autoSpeed.ResDecel();
            Assert.Equal(2f, autoSpeed.TargetSpeed);
            Assert.Equal(Physics.Off, _truck.autoSpeedMode);

            // In Cruise this variant ignores decel and accel; the target stays 2.
            autoSpeed.SetSwitch(Mode.Cruise);
            autoSpeed.ResDecel();
            Assert.Equal(2f, autoSpeed.TargetSpeed);
            autoSpeed.SetAccel();
            Assert.Equal(2f, autoSpeed.TargetSpeed);

            autoSpeed.SetSwitch(Mode.BothPreselected);
            // Back in BothPreselected at speed 1, accel engages Both, and a further accel puts 3
            // on both channels.
            _truck.speed = 1f;
            autoSpeed.SetAccel();
            Assert.Equal(Mode.Both, autoSpeed.ActiveAutoSpeedMode);
            Assert.Equal(Physics.Both, _truck.autoSpeedMode);
            autoSpeed.SetAccel();
            Assert.Equal(3f, _truck.cruiseControlSpeedKph);
            Assert.Equal(3f, _truck.autoRetarderSpeedKph);

            // A pedal of 0.9 puts 10000 in cell (0, 2) and 5000 in cell (0, 4); the pedal tests
            // below trace the split.
            _brakes.SetRetarderAndServiceBrake(0.9f);
            Assert.Equal(10000, _truck.data.Get(0, 2));
            Assert.Equal(5000, _truck.data.Get(0, 4));
        }

        [Fact]
        public void AutoSpeedCancel_KeyOffResetsTargetAndFallsBackToSwitch()
        {
            AutoSpeedMode autoSpeed = Engaged(Mode.CruisePreselected);
            autoSpeed.SetAccel();
            Assert.Equal(Physics.Cruise, _truck.autoSpeedMode);
            // -1 in cell (0, 9) and one step reset the target to 10, drop the mode back to the
            // switch's CruisePreselected and turn the truck Off.
            _truck.data.Set(0, 9, -1);
            EngineLoop.Step();
            Assert.Equal(10f, autoSpeed.TargetSpeed);
            Assert.Equal(10f, _truck.cruiseControlSpeedKph);
            Assert.Equal(Mode.CruisePreselected, autoSpeed.ActiveAutoSpeedMode);
            Assert.Equal(Physics.Off, _truck.autoSpeedMode);
        }

        [Fact]
        public void AutoSpeedCancel_PedalDropsCruiseChannelDropsRetarderEmergencyDropsBoth()
        {
            AutoSpeedMode autoSpeed = Engaged(Mode.CruisePreselected);
            // Pedal 0.072 leaves cruise engaged; 0.4 cancels it back to CruisePreselected.
            _brakes.SetRetarderAndServiceBrake(0.072f);
            EngineLoop.Step();
            Assert.Equal(Mode.Cruise, autoSpeed.ActiveAutoSpeedMode);
            _brakes.SetRetarderAndServiceBrake(0.4f);
            EngineLoop.Step();
            Assert.Equal(Mode.CruisePreselected, autoSpeed.ActiveAutoSpeedMode);
            Assert.Equal(Physics.Off, _truck.autoSpeedMode);

            autoSpeed = Engaged(Mode.RetarderPreSelected);
            // In retarder mode the pedal alone does not cancel: cell (0, 1) at 999 keeps it, 1000
            // cancels.
            _brakes.SetRetarderAndServiceBrake(0.4f);
            _truck.data.Set(0, 1, 999);
            EngineLoop.Step();
            Assert.Equal(Physics.Retarder, _truck.autoSpeedMode);
            _truck.data.Set(0, 1, 1000);
            EngineLoop.Step();
            Assert.Equal(Mode.RetarderPreSelected, autoSpeed.ActiveAutoSpeedMode);
            Assert.Equal(Physics.Off, _truck.autoSpeedMode);

            autoSpeed = Engaged(Mode.BothPreselected);
            Assert.Equal(Physics.Both, _truck.autoSpeedMode);
            // An emergency brake of 0.1 cancels Both.
            _brakes.EmergencyBrake = 0.1f;
            EngineLoop.Step();
            Assert.Equal(Mode.BothPreselected, autoSpeed.ActiveAutoSpeedMode);
            Assert.Equal(Physics.Off, _truck.autoSpeedMode);
        }

        [Fact]
        public void AutoSpeedSetAndDisable_MoveBetweenBothAndBothPreselected()
        {
            AutoSpeedMode autoSpeed = Build<AutoSpeedMode>(Mode.BothPreselected);
            autoSpeed.SetAccel();
            // At 0.2 SetSpeed does not engage; at 0.3 it engages Both, with cruise at the target,
            // 1.
            _truck.speed = 0.2f;
            autoSpeed.SetSpeed();
            Assert.Equal(Physics.Off, _truck.autoSpeedMode);
            _truck.speed = 0.3f;
            autoSpeed.SetSpeed();
            Assert.Equal(Mode.Both, autoSpeed.ActiveAutoSpeedMode);
            Assert.Equal(Physics.Both, _truck.autoSpeedMode);
            Assert.Equal(1f, _truck.cruiseControlSpeedKph);

            // DisableSpeed returns to BothPreselected and resets the target and the retarder speed
            // to 10.
            autoSpeed.DisableSpeed();
            Assert.Equal(Mode.BothPreselected, autoSpeed.ActiveAutoSpeedMode);
            Assert.Equal(Physics.Off, _truck.autoSpeedMode);
            Assert.Equal(10f, autoSpeed.TargetSpeed);
            Assert.Equal(10f, _truck.autoRetarderSpeedKph);
        }

        [Fact]
        public void AutoSpeedSwitchOff_ParkingOrDumpBrakeUnlessBlockedOrChannelSet()
        {
            AutoSpeedMode autoSpeed = Build<AutoSpeedMode>(Mode.Cruise);
            // Parking brake with blocked brakes, or with cell (1, 3) at 1, keeps Cruise; once both
            // are clear the mode falls to Off and the speed set goes inactive.
            _brakes.ParkingBrake = true;
            _brakes.BlockedBrakes = true;
            EngineLoop.Step();
            _brakes.BlockedBrakes = false;
            _truck.data.Set(1, 3, 1);
            EngineLoop.Step();
            Assert.Equal(Physics.Cruise, _truck.autoSpeedMode);
            _truck.data.Set(1, 3, 0);
            EngineLoop.Step();
            Assert.Equal(Mode.Off, autoSpeed.ActiveAutoSpeedMode);
            Assert.Equal(Physics.Off, _truck.autoSpeedMode);
            Assert.False(autoSpeed.IsSpeedSetActive);

            _brakes.ParkingBrake = false;
            autoSpeed.SetSwitch(Mode.Retarder);
            // A load-dump brake turns a Retarder switch Off too.
            _brakes.LoadDumpBrake = true;
            EngineLoop.Step();
            Assert.Equal(Physics.Off, _truck.autoSpeedMode);
        }

        [Fact]
        public void Cat798Pedal_RetarderOverFirst80PercentThenService()
        {
            Build<AutoSpeedMode>(Mode.Off);
            // The first 80% of the pedal is retarder: 0.4 / 0.8 = 0.5, shown as 5000 in cell (0,
            // 2) with service 0; above that service takes over, so 0.9 gives retarder 1 and
            // service (0.9 - 0.8) / 0.2 = 0.5.
            _brakes.SetRetarderAndServiceBrake(0.4f);
            Assert.Equal(5000, _truck.data.Get(0, 2));
            Assert.Equal(0, _truck.data.Get(0, 4));
            Assert.Equal(0.5f, _brakes.RetarderPedal, 4);
            _brakes.SetRetarderAndServiceBrake(0.9f);
            Assert.Equal(1f, _brakes.RetarderPedal, 4);
            Assert.Equal(0.5f, _brakes.ServiceBrake, 4);
        }

        [Fact]
        public void Cat798Pedal_EmergencyBrakeDrivesServiceAlone()
        {
            Build<AutoSpeedMode>(Mode.Off);
            _brakes.SetRetarderAndServiceBrake(0.4f);
            // With emergency at 0.7, the 0.9 pedal call writes 0 to cell (0, 2) and 7000 to (0,
            // 4), leaves RetarderPedal at the 0.5 from the earlier call and sets ServiceBrake to
            // 0.
            _brakes.EmergencyBrake = 0.7f;
            _brakes.SetRetarderAndServiceBrake(0.9f);
            Assert.Equal(0, _truck.data.Get(0, 2));
            Assert.Equal(7000, _truck.data.Get(0, 4));
            Assert.Equal(0.5f, _brakes.RetarderPedal, 4);
            Assert.Equal(0f, _brakes.ServiceBrake);
        }

        [Fact]
        public void Cat798Pedal_AutoBrakeAppliesFullService()
        {
            Build<AutoSpeedMode>(Mode.Off);
            // The load-dump brake forces full service, 10000 in cell (0, 4), and no retarder, even
            // at pedal 0.4.
            _brakes.LoadDumpBrake = true;
            _brakes.SetRetarderAndServiceBrake(0.4f);
            Assert.Equal(0, _truck.data.Get(0, 2));
            Assert.Equal(10000, _truck.data.Get(0, 4));
            Assert.Equal(0f, _brakes.RetarderPedal);
        }
    }
}
