/*
 * Drives the two EH5000 dashboard panels through the engine loop and checks each lamp by the alpha
 * of its Graphic. Each test resets the loop, builds an HScreen with panels and handlers, steps
 * once, then writes values to the screen's DataBus. Bus writes change the lamps at once, with no
 * step between. Only timed behaviour, the 2 s sweep after key on and the hoist blink, needs
 * EngineLoop.Step, at 0.02 s a step.
 */
using TellaDor.HUD;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = VehicleDynamics.PreselectionAutoSpeedMode;

namespace VehicleDynamics.Tests
{
    public class DashboardTests
    {
        /// <summary>
        /// Each case pairs a bus mode with the index in lamps expected to be lit after the sweep;
        /// the Both modes share the cruise lamps, 1 and 3.
        /// </summary>
        [Theory]
        [InlineData(Mode.Off, 0)]
        [InlineData(Mode.Cruise, 1)]
        [InlineData(Mode.Retarder, 2)]
        [InlineData(Mode.Both, 1)]
        [InlineData(Mode.CruisePreselected, 3)]
        [InlineData(Mode.RetarderPreSelected, 4)]
        [InlineData(Mode.BothPreselected, 3)]
        public void AutoSpeedPanel_SweepsTwoSecondsThenLightsOnlyTheBusModeLamp(Mode mode, int lit)
        {
            EngineLoop.Reset();
            HScreen screen = NewScreen();
            HDES_EH5000_AutoSpeedMode panel = AddSpeedPanel(screen);
            // Steps once before the first bus write, as every test here does.
            EngineLoop.Step();
            // Same order as the InlineData indexes: 0 Off, 1 cruise, 2 retarder, 3 and 4 the
            // preselected pair.
            Image[] lamps = { panel.Off, panel.AutoCruise, panel.AutoRetard, panel.AutoCruisePreselected, panel.AutoRetardPreselected };

            screen.DataBus.SetValue(DataBusKey.IgnitionKey, 1);
            screen.DataBus.SetValue(DataBusKey.AutoSpeedMode, mode);
            // 2 s is 100 steps of 0.02 s
            EngineLoop.Step(99);
            // One step short of 2 s the sweep layout still shows, whatever the mode: Off, the
            // retarder icon and the km/h icon lit, every other mode lamp dark.
            Lit(true, panel.Off, panel.RetarderIcon, panel.KmPerHourIconsInPanel[0]);
            Lit(false, lamps[1..]);

            // The 100th step ends the sweep; only the mode's own lamp is lit, and the km/h icon
            // stays on.
            EngineLoop.Step();
            for (int i = 0; i < lamps.Length; i++)
                Lit(i == lit, lamps[i]);
            Lit(true, panel.KmPerHourIconsInPanel[0]);

            // No step here: the bus write alone switches the lamps back to Off.
            screen.DataBus.SetValue(DataBusKey.AutoSpeedMode, Mode.Off);
            Lit(true, panel.Off);
            Lit(false, lamps[1..]);
        }

        /// <summary>
        /// Each case breaks one condition the hoist warning needs: not floating, a gear other than
        /// N, gearbox not blocked, velocity 5 rather than 1, and dump position 0 rather than 0.5.
        /// </summary>
        [Theory]
        [InlineData(DataBusKey.FloatingMode, true)]
        [InlineData(DataBusKey.AutomaticGear, GearboxAutomaticGear.N)]
        [InlineData(DataBusKey.IsGearboxBlocked, true)]
        [InlineData(DataBusKey.Velocity, 1f)]
        [InlineData(DataBusKey.DumpPosition, 0.5f)]
        public void DumpPanel_SweepsShowsDumpUpAndBlinksHoistWarningWhileConditionsHold(DataBusKey key, object failing)
        {
            EngineLoop.Reset();
            HScreen screen = NewScreen();
            HDES_EH5000_Dump panel = AddDumpPanel(screen);
            EngineLoop.Step();
            DataBus bus = screen.DataBus;
            Image hoist = panel.HoistLightDumpNotFloating;

            bus.SetValue(DataBusKey.IgnitionKey, 1);
            EngineLoop.Step(99);
            // During the sweep both dump lamps are lit.
            Lit(true, hoist, panel.DumpUp);
            EngineLoop.Step();
            // After the sweep both go dark, since nothing meets their conditions yet.
            Lit(false, hoist, panel.DumpUp);

            // DumpUp follows the dump position directly: 0.5 lights it, 0 clears it.
            bus.SetValue(DataBusKey.DumpPosition, 0.5f);
            Lit(true, panel.DumpUp);
            bus.SetValue(DataBusKey.DumpPosition, 0f);
            Lit(false, panel.DumpUp);

            bus.SetValue(DataBusKey.AutomaticGear, GearboxAutomaticGear.D);
            bus.SetValue(DataBusKey.Velocity, 5f);
            // 0.3 s is 15 steps
            EngineLoop.Step(14);
            // With gear D and velocity 5 the warning toggles every 15 steps (0.3 s): dark for the
            // first 14, lit on the 15th, dark 15 later, lit again 15 after that.
            Lit(false, hoist);
            EngineLoop.Step();
            Lit(true, hoist);
            EngineLoop.Step(15);
            Lit(false, hoist);
            EngineLoop.Step(15);
            Lit(true, hoist);

            // Writing the case's failing value stops the blink and darkens the lamp at once.
            bus.SetValue(key, failing);
            Lit(false, hoist);
        }

        [Fact]
        public void Panels_LampTest_ForcesTestLayoutRestoresLiveOneIgnoredDuringSweep()
        {
            EngineLoop.Reset();
            HScreen screen = NewScreen();
            HDES_EH5000_AutoSpeedMode speed = AddSpeedPanel(screen);
            HDES_EH5000_Dump dump = AddDumpPanel(screen);
            EngineLoop.Step();
            DataBus bus = screen.DataBus;
            bus.SetValue(DataBusKey.AutoSpeedMode, Mode.Cruise);
            bus.SetValue(DataBusKey.IgnitionKey, 1);
            bus.SetValue(DataBusKey.DumpPosition, 0.5f);

            // No step has passed since key on, so the sweep is running; this IndicatorsTest write
            // is ignored and the sweep layout stays.
            bus.SetValue(DataBusKey.IndicatorsTest, false);
            Lit(true, speed.Off, dump.HoistLightDumpNotFloating, dump.DumpUp);

            // After 100 steps the sweep is over and the lamp test applies: Off, the retarder icon
            // and both dump lamps are forced on, while AutoCruise, lit by the live Cruise mode, is
            // forced dark.
            EngineLoop.Step(100);
            bus.SetValue(DataBusKey.IndicatorsTest, true);
            Lit(true, speed.Off, speed.RetarderIcon, dump.HoistLightDumpNotFloating, dump.DumpUp);
            Lit(false, speed.AutoCruise);

            // Clearing the test restores the live state: the Cruise lamp and DumpUp (position 0.5)
            // lit, the rest dark.
            bus.SetValue(DataBusKey.IndicatorsTest, false);
            Lit(true, speed.AutoCruise, dump.DumpUp);
            Lit(false, speed.Off, speed.RetarderIcon, dump.HoistLightDumpNotFloating);
        }

        [Fact]
        public void Panels_KeyOff_HidesEverythingAndCancelsTheWaitingSweep()
        {
            EngineLoop.Reset();
            HScreen screen = NewScreen();
            HDES_EH5000_AutoSpeedMode speed = AddSpeedPanel(screen);
            HDES_EH5000_Dump dump = AddDumpPanel(screen);
            EngineLoop.Step();
            DataBus bus = screen.DataBus;
            // Everything starts dark before key on, the TargetSpeed text included.
            Graphic[] all = { speed.Off, speed.RetarderIcon, speed.KmPerHourIconsInPanel[0], speed.TargetSpeed, dump.HoistLightDumpNotFloating, dump.DumpUp };
            Lit(false, all);
            bus.SetValue(DataBusKey.IgnitionKey, 1);
            bus.SetValue(DataBusKey.DumpPosition, 0.5f);
            // 50 steps is 1 s, halfway through the sweep.
            EngineLoop.Step(50);

            // Key off at -1; the next 100 steps pass the point where the sweep would have ended,
            // and nothing lights.
            bus.SetValue(DataBusKey.IgnitionKey, -1);
            EngineLoop.Step(100);
            Lit(false, all);

            // The lamp test still lights every item with the key off, and clearing it returns all
            // of them to dark.
            bus.SetValue(DataBusKey.IndicatorsTest, true);
            Lit(true, all);
            bus.SetValue(DataBusKey.IndicatorsTest, false);
            Lit(false, all);
        }

        [Fact]
        public void AutoSpeedPanel_TargetSpeedText_ShowsFlooredKmHWhileSpeedSetIsActive()
        {
            EngineLoop.Reset();
            HScreen screen = NewScreen();
            HDES_EH5000_AutoSpeedMode panel = AddSpeedPanel(screen);
            DataBus bus = KeyOnAfterSweep(screen);

            // The text is the floor of the km/h value: 37.9 gives 37 and -0.5 gives -1, not 0.
            bus.SetValue(DataBusKey.IsSpeedSetActive, true);
            bus.SetValue(DataBusKey.TargetSpeedInKmH, 37.9f);
            Assert.Equal("37", panel.TargetSpeed.text);
            bus.SetValue(DataBusKey.TargetSpeedInKmH, -0.5f);
            Assert.Equal("-1", panel.TargetSpeed.text);
            // A lamp test on and then off must leave the text visible while a speed set is active.
            bus.SetValue(DataBusKey.IndicatorsTest, true);
            bus.SetValue(DataBusKey.IndicatorsTest, false);
            Lit(true, panel.TargetSpeed);

            bus.SetValue(DataBusKey.IsSpeedSetActive, false);
            Lit(false, panel.TargetSpeed);
        }

        [Fact]
        public void AutoSpeedPanel_RetarderIcon_LitInRetarderModesWithSpeedSetOrWhileBraking()
        {
            EngineLoop.Reset();
            HScreen screen = NewScreen();
            Image icon = AddSpeedPanel(screen).RetarderIcon;
            DataBus bus = KeyOnAfterSweep(screen);

            // The icon needs a retarder mode (Retarder or Both) and an active speed set; Cruise
            // never lights it.
            bus.SetValue(DataBusKey.AutoSpeedMode, Mode.Retarder);
            Lit(false, icon);
            bus.SetValue(DataBusKey.IsSpeedSetActive, true);
            Lit(true, icon);
            bus.SetValue(DataBusKey.AutoSpeedMode, Mode.Cruise);
            Lit(false, icon);
            bus.SetValue(DataBusKey.AutoSpeedMode, Mode.Both);
            Lit(true, icon);
            bus.SetValue(DataBusKey.IsSpeedSetActive, false);
            Lit(false, icon);

            // Braking lights it with no speed set: a pedal of 0.02 is enough, 0.01 is not.
            bus.SetValue(DataBusKey.BrakePedal, 0.02f);
            Lit(true, icon);
            bus.SetValue(DataBusKey.BrakePedal, 0.01f);
            Lit(false, icon);
        }

        private static HScreen NewScreen()
        {
            return new GameObject("Screen").AddComponent<HScreen>();
        }

        /// <summary>
        /// All the lamps are separate Image components on one GameObject; the handler is added
        /// last, after every field is assigned.
        /// </summary>
        private static HDES_EH5000_AutoSpeedMode AddSpeedPanel(HScreen screen)
        {
            HDES_EH5000_AutoSpeedMode panel = Scene.AddChild<HDES_EH5000_AutoSpeedMode>(screen, "AutoSpeedMode");
            GameObject o = panel.gameObject;
            panel.Off = o.AddComponent<Image>();
            panel.AutoCruise = o.AddComponent<Image>();
            panel.AutoRetard = o.AddComponent<Image>();
            panel.AutoCruisePreselected = o.AddComponent<Image>();
            panel.AutoRetardPreselected = o.AddComponent<Image>();
            panel.RetarderIcon = o.AddComponent<Image>();
            panel.KmPerHourIconsInPanel = new[] { o.AddComponent<Image>() };
            panel.TargetSpeed = o.AddComponent<Text>();
            o.AddComponent<EH5000AutoSpeedModeHandler>();
            return panel;
        }

        private static HDES_EH5000_Dump AddDumpPanel(HScreen screen)
        {
            HDES_EH5000_Dump panel = Scene.AddChild<HDES_EH5000_Dump>(screen, "Dump");
            GameObject o = panel.gameObject;
            panel.HoistLightDumpNotFloating = o.AddComponent<Image>();
            panel.DumpUp = o.AddComponent<Image>();
            o.AddComponent<EH5000DumpHandler>();
            return panel;
        }

        /// <summary>
        /// One step, key on, then 100 steps (2 s) so the sweep is over before the test writes
        /// anything else.
        /// </summary>
        private static DataBus KeyOnAfterSweep(HScreen screen)
        {
            EngineLoop.Step();
            screen.DataBus.SetValue(DataBusKey.IgnitionKey, 1);
            EngineLoop.Step(100);
            return screen.DataBus;
        }

        /// <summary>
        /// Checks alpha only: exactly 1 for lit and exactly 0 for dark, for every lamp given.
        /// </summary>
        private static void Lit(bool lit, params Graphic[] lamps)
        {
            foreach (Graphic lamp in lamps)
                Assert.Equal(lit ? 1f : 0f, lamp.color.a);
        }
    }
}
