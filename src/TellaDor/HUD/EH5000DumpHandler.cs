/*
 * Drives two dump body lamps from data bus values: a blinking hoist warning and a steady dump-up
 * lamp. The warning condition holds when floating mode is off, the gear is not N, the gearbox is
 * not blocked, speed is above 1 and the dump position is exactly 0. Each bus handler stores its
 * value and then calls CheckHoistCoroutine, which starts or stops a single reusable blink
 * coroutine to match. The ignition key starts a two-second lamp test, and returning it to -1
 * blanks both lamps; meanwhile the handlers only store values.
 */
namespace TellaDor.HUD
{
    using System.Collections;
    using UnityEngine;

    public class EH5000DumpHandler : GenericPanelHandler
    {
        protected HDES_EH5000_Dump _descDump;
        private int _keyState = -1;
        private bool _isEngineRunning;

        /// <summary>
        /// A value of exactly 0 counts as lowered; any other value, even 0.001, counts as raised
        /// for both lamps.
        /// </summary>
        private float dumpPosition;
        private bool _isInitialAnimation;
        /// <summary>
        /// True during a lamp test. It pauses the blink loop and stops CheckHoistCoroutine from
        /// switching the warning lamp off.
        /// </summary>
        private bool _isIndicatorsTest;
        private bool _isInFloatingMode;
        private VehicleDynamics.GearboxAutomaticGear _gear;
        /// <summary>
        /// Created once in InitializeComponent and reused. Restarting a stopped enumerator resumes
        /// it, so the blink loop keeps its lastStatus across stops.
        /// </summary>
        private IEnumerator HoistCoroutine;
        /// <summary>
        /// Tracks whether HoistCoroutine is running, so that it is not started twice or stopped
        /// when idle.
        /// </summary>
        bool hoistCoroutineRunning;
        bool _gearboxBlocked;
        bool _isMoving;

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descDump = this.GetComponent<HDES_EH5000_Dump>();
            base.InitializeComponent(screen, descriptor);
            this.ForceDisplayIndicators(false);

            _isInFloatingMode = GetValue(DataBusKey.FloatingMode, false);
            HoistCoroutine = HoistWarningCoroutine();


            Initialized = true;
        }

        protected override void SubscribeToBus()
        {
            base.SubscribeToBus();

            databus.SubscribeOnChangeValue(DataBusKey.FloatingMode, UpdateModeInPanelByMode);
            databus.SubscribeOnChangeValue(DataBusKey.AutomaticGear, UpdateModeInPanelByGear);
            databus.SubscribeOnChangeValue(DataBusKey.DumpPosition, UpdateModeInPanelByDumpPosition);
            databus.SubscribeOnChangeValue(DataBusKey.Velocity, UpdateModeInPanelBySpeed);
            databus.SubscribeOnChangeValue(DataBusKey.IsGearboxBlocked, UpdateModeInPanelByGearboxBlocked);
            databus.SubscribeOnChangeValue(DataBusKey.IndicatorsTest, IndicatorsTest);
        }

        protected override void UnsubscribeToBus()
        {
            base.UnsubscribeToBus();
            databus.UnsubscribeOnChangeValue(DataBusKey.FloatingMode, UpdateModeInPanelByMode);
            databus.UnsubscribeOnChangeValue(DataBusKey.AutomaticGear, UpdateModeInPanelByGear);
            databus.UnsubscribeOnChangeValue(DataBusKey.DumpPosition, UpdateModeInPanelByDumpPosition);
            databus.UnsubscribeOnChangeValue(DataBusKey.Velocity, UpdateModeInPanelBySpeed);
            databus.UnsubscribeOnChangeValue(DataBusKey.IsGearboxBlocked, UpdateModeInPanelByGearboxBlocked);
            databus.UnsubscribeOnChangeValue(DataBusKey.IndicatorsTest, IndicatorsTest);
        }

        protected override void OnEngineRunning(DataBusObject dataBusObject)
        {
            _isEngineRunning = (bool)dataBusObject.Value;
        }

        protected override void OnIgnitionKey(DataBusObject dataBusObject)
        {
            if (_keyState == -1)
            {
                _keyState = (int)dataBusObject.Value;

                if (_keyState != -1)
                {
                    // Started by name so the StopCoroutine call below can cancel it with the same
                    // string.
                    StartCoroutine("InitialAnimation", 2.0f);
                }
            }
            else
            {
                if (_keyState != -1)
                {
                    _keyState = (int)dataBusObject.Value;
                    if (_keyState == -1)
                    {
                        this.ForceDisplayIndicators(false);
                        StopCoroutine("InitialAnimation");
                        // Cleared here because a stopped coroutine never reaches its own reset.
                        _isInitialAnimation = false;
                    }
                }
            }
        }

        /// <summary>
        /// Define se o indicador está visivel ou não
        /// </summary>
        protected override void DisplayIndicators(bool state)
        {
            // Steady view: the hoist lamp is lit without blinking when the warning condition
            // holds, and DumpUp is lit when the body is not at 0. The state argument is not used.
            this.SetActive(_descDump.HoistLightDumpNotFloating, !_isInFloatingMode && _gear != VehicleDynamics.GearboxAutomaticGear.N && !_gearboxBlocked && _isMoving && dumpPosition == 0f);
            this.SetActive(_descDump.DumpUp, dumpPosition !=0f);
        }

        protected override void ForceDisplayIndicators(bool state)
        {
            this.SetActive(_descDump.HoistLightDumpNotFloating, state);
            this.SetActive(_descDump.DumpUp, state);
        }

        private void IndicatorsAnimation(DataBusObject dataBusObject)
        {
            if (_keyState == -1)
            {
                _keyState = (int)dataBusObject.Value;

                if (_keyState != -1)
                {
                    StartCoroutine("InitialAnimation", 2.0f);
                }
            }
            else
            {
                if (_keyState != -1)
                {
                    _keyState = (int)dataBusObject.Value;
                    if (_keyState == -1)
                    {
                        this.ForceDisplayIndicators(false);
                        StopCoroutine("InitialAnimation");
                        _isInitialAnimation = false;
                    }
                }
            }
        }

        private IEnumerator InitialAnimation(float seconds)
        {
            _isInitialAnimation = true;
            ForceDisplayIndicators(true);
            yield return new WaitForSeconds(seconds);
            DisplayIndicators(false);
            _isInitialAnimation = false;
        }

        private void IsEngineRunning(DataBusObject dataBusObject)
        {
            _isEngineRunning = (bool)dataBusObject.Value;
        }

        private void UpdateModeInPanelByMode(DataBusObject dataBusObject)
        {
            // The value is stored before the key and animation check, so DisplayIndicators at the
            // end of the startup animation sees the latest one.
            _isInFloatingMode = (bool)dataBusObject.Value;
            if (_keyState == -1 || _isInitialAnimation)
            {
                return;
            }
            CheckHoistCoroutine();
        }

        /// <summary>
        /// Starts the blink loop when the warning condition becomes true and stops it when the
        /// condition becomes false. The running flag makes repeated calls with the same outcome do
        /// nothing.
        /// </summary>
        private void CheckHoistCoroutine()
        {
            // Keep in step with the conditions in DisplayIndicators and HoistWarningCoroutine.
            if (!_isInFloatingMode && _gear != VehicleDynamics.GearboxAutomaticGear.N && !_gearboxBlocked && _isMoving && dumpPosition == 0f)
            {
                if (!hoistCoroutineRunning)
                {
                    StartCoroutine(HoistCoroutine);
                    hoistCoroutineRunning = true;
                }
            }
            else
            {
                if (hoistCoroutineRunning)
                {
                    StopCoroutine(HoistCoroutine);
                    // Stopping may leave the lamp lit mid-blink, so it is switched off explicitly,
                    // except during a lamp test, whose end recomputes it.
                    if (!_isIndicatorsTest)
                        this.SetActive(_descDump.HoistLightDumpNotFloating, false);
                    hoistCoroutineRunning = false;
                }
            }
        }

        private void UpdateModeInPanelByGear(DataBusObject dataBusObject)
        {
            _gear = (VehicleDynamics.GearboxAutomaticGear)dataBusObject.Value;
            if (_keyState == -1 || _isInitialAnimation)
            {
                return;
            }

            CheckHoistCoroutine();
        }

        private void UpdateModeInPanelByDumpPosition(DataBusObject dataBusObject)
        {
            dumpPosition = (float)dataBusObject.Value;
            if (_keyState == -1 || _isInitialAnimation)
            {
                return;
            }
            CheckHoistCoroutine();

            // DumpUp is set directly because CheckHoistCoroutine handles only the hoist lamp.
            this.SetActive(_descDump.DumpUp, dumpPosition != 0f);
        }

        private void UpdateModeInPanelBySpeed(DataBusObject dataBusObject)
        {
            float velocity = (float)dataBusObject.Value;


            // A velocity of 1.0 counts as stopped and 1.2 as moving.
            _isMoving = velocity > 1f;
            if (_keyState == -1 || _isInitialAnimation)
            {
                return;
            }
            CheckHoistCoroutine();
        }

        private void UpdateModeInPanelByGearboxBlocked(DataBusObject dataBusObject)
        {
            _gearboxBlocked = (bool)dataBusObject.Value;
            if (_keyState == -1 || _isInitialAnimation)
            {
                return;
            }
            CheckHoistCoroutine();
        }

        /// <summary>
        /// On each 0.3 s tick the loop writes the lamp and flips lastStatus, so the lamp is off on
        /// the first tick and on for the next, a 0.6 s cycle. It also goes off if the condition
        /// fails between ticks. While the key is -1, the startup animation runs or a lamp test is
        /// on, ticks neither write nor flip.
        /// </summary>
        private IEnumerator HoistWarningCoroutine()
        {
            bool lastStatus = false;
            while (true)
            {
                if (_keyState != -1 && !_isInitialAnimation && !_isIndicatorsTest)
                {
                    this.SetActive(_descDump.HoistLightDumpNotFloating, lastStatus && ( !_isInFloatingMode && _gear != VehicleDynamics.GearboxAutomaticGear.N && !_gearboxBlocked && _isMoving && dumpPosition == 0f));
                    lastStatus = !lastStatus;
                }
                yield return new WaitForSeconds(0.3f);
            }
        }

        private void IndicatorsTest(DataBusObject obj)
        {
            if (_isInitialAnimation)
            {
                return;
            }

            var state = (bool)obj.Value;
            // Recorded so the blink loop pauses and the lamp-test pattern is not overwritten.
            _isIndicatorsTest = state;

            ForceDisplayIndicators(state);

            if (!state && _keyState != -1)
            {
                // When the key is not -1, ending the test redraws both lamps from the stored
                // values.
                DisplayIndicators(false);
            }

        }
    }
}
