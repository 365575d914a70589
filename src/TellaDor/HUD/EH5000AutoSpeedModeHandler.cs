/*
 * Drives the auto speed mode area of an instrument panel from data bus values: the selected
 * cruise/retarder mode, whether a target speed is set, the target speed number, the brake pedal
 * and a lamp test. Moving the ignition key off -1 starts a two-second coroutine that shows a test
 * pattern and then restores the live view through DisplayIndicators(false). Returning the key to
 * -1 blanks everything. While the key is -1 or that coroutine runs, the handlers skip panel
 * updates but still record values such as _isSpeedVisible and the target speed text.
 * SetSpeedModeInPanel sets _isAutoRetarderMode, which the retarder icon logic reads.
 */
namespace TellaDor.HUD
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class EH5000AutoSpeedModeHandler : GenericPanelHandler
    {
        private HDES_EH5000_AutoSpeedMode _descAutoSpeedMode;
        /// <summary>
        /// A value of -1 means no key position has been received yet or the key went back to -1,
        /// and every panel update is gated on it being something else.
        /// </summary>
        private int _keyState = -1;
        private bool _isEngineRunning;
        /// <summary>
        /// True while InitialAnimation runs, so that bus updates do not overwrite the test pattern
        /// during those two seconds.
        /// </summary>
        private bool _isInitialAnimation;
        /// <summary>
        /// Whether the target speed readout, and with it the retarder icon, may be shown; it is
        /// read at initialization and later written by both IsSpeedSetActive handlers.
        /// </summary>
        private bool _isSpeedVisible;
        /// <summary>
        /// True when the last mode value was Retarder or Both.
        /// </summary>
        private bool _isAutoRetarderMode;

        /// <summary>
        /// Inicializa o componente
        /// </summary>
        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {

            _descAutoSpeedMode = this.GetComponent<HDES_EH5000_AutoSpeedMode>();
            base.InitializeComponent(screen, descriptor);
            _isSpeedVisible = GetValue(DataBusKey.IsSpeedSetActive, false);
                        
            Initialized = true;
        }


        protected override void SubscribeToBus()
        {
            base.SubscribeToBus();
            databus.SubscribeOnChangeValue(DataBusKey.AutoSpeedMode, SetSpeedModeInPanel);
            databus.SubscribeOnChangeValue(DataBusKey.IsSpeedSetActive, IsSpeedSetable);
            // IsSpeedSetActive has two handlers: IsSpeedSetable updates the target speed readout
            // and IsRetarderActive updates the retarder icon, and both write _isSpeedVisible.
            databus.SubscribeOnChangeValue(DataBusKey.IsSpeedSetActive, IsRetarderActive);
            databus.SubscribeOnChangeValue(DataBusKey.TargetSpeedInKmH, SetTargetSpeedInPanel);
            databus.SubscribeOnChangeValue(DataBusKey.IndicatorsTest, IndicatorsTest);
            // The brake pedal value drives the retarder icon directly, apart from the selected
            // mode.
            databus.SubscribeOnChangeValue(DataBusKey.BrakePedal, IsRetarderPedalPressed);
        }

        protected override void UnsubscribeToBus()
        {
            base.UnsubscribeToBus();
            // Each handler added in SubscribeToBus is removed here with the same key, including
            // both IsSpeedSetActive entries.
            databus.UnsubscribeOnChangeValue(DataBusKey.AutoSpeedMode, SetSpeedModeInPanel);
            databus.UnsubscribeOnChangeValue(DataBusKey.IsSpeedSetActive, IsSpeedSetable);
            databus.UnsubscribeOnChangeValue(DataBusKey.IsSpeedSetActive, IsRetarderActive);
            databus.UnsubscribeOnChangeValue(DataBusKey.TargetSpeedInKmH, SetTargetSpeedInPanel);
            databus.UnsubscribeOnChangeValue(DataBusKey.IndicatorsTest, IndicatorsTest);
            databus.UnsubscribeOnChangeValue(DataBusKey.BrakePedal, IsRetarderPedalPressed);
        }
      
        protected override void OnEngineRunning(DataBusObject dataBusObject)
        {
            _isEngineRunning = (bool)dataBusObject.Value;
        }

        /// <summary>
        /// Only transitions matter: going from -1 to another value starts the lamp test, and going
        /// from another value back to -1 blanks the panel and cancels the test. A change between
        /// two values other than -1 just stores the new value.
        /// </summary>
        protected override void OnIgnitionKey(DataBusObject dataBusObject)
        {
            if (_keyState == -1)
            {
                _keyState = (int)dataBusObject.Value;

                if (_keyState != -1)
                {
                    // The coroutine is started by its method name, so the StopCoroutine call below
                    // can cancel it by that same name. Both strings must match the method
                    // InitialAnimation.
                    StartCoroutine("InitialAnimation", 2.0f);
                }
            }

            else
            {
                if(_keyState != -1)
                {
                    _keyState = (int)dataBusObject.Value;
                    if (_keyState == -1)
                    {
                        this.ForceDisplayIndicators(false);
                        StopCoroutine("InitialAnimation");
                        // The flag is cleared here because a stopped coroutine never reaches its
                        // own reset, which would leave every handler blocked.
                        _isInitialAnimation = false;
                    }
                }
            }
        }

        protected override void SetInitialValues()
        {
            base.SetInitialValues();
            // After base initialization the panel starts fully blank until the key animation shows
            // it.
            ForceDisplayIndicators(false);
        }

        /// <summary>
        /// Define se o indicador está visivel ou não
        /// </summary>
        protected override void DisplayIndicators(bool state)
        {
            // This is called with false at the end of the lamp test. All mode images are hidden
            // first, and the SetSpeedModeInPanel call below then lights only the current one.
            this.SetActive(_descAutoSpeedMode.AutoCruise, state);
            this.SetActive(_descAutoSpeedMode.Off, state);
            this.SetActive(_descAutoSpeedMode.AutoRetard, state);
            this.SetActive(_descAutoSpeedMode.RetarderIcon, _isAutoRetarderMode);
            this.SetActive(_descAutoSpeedMode.AutoRetardPreselected, state);
            this.SetActive(_descAutoSpeedMode.AutoCruisePreselected, state);

            // This re-applies the mode stored on the bus, or 0 when none is stored. The call does
            // nothing while the key is -1 or _isInitialAnimation is true, which is why
            // InitialAnimation clears the flag before calling here.
            SetSpeedModeInPanel(new DataBusObject(DataBusKey.AutoSpeedMode,GetValue(DataBusKey.AutoSpeedMode, 0)));

            // The km/h icons are the inverse of state, so they appear in the normal view.
            foreach (var t in _descAutoSpeedMode.KmPerHourIconsInPanel)
                this.SetActive(t, !state);

            if (_descAutoSpeedMode.TargetSpeed != null)
            {
                this.SetActive(_descAutoSpeedMode.TargetSpeed, _isSpeedVisible);
            }
        }

        protected override void ForceDisplayIndicators(bool state)
        {
            // Lamp-test pattern: Off, the retarder icon, the km/h icons and the target speed
            // follow state. The cruise, retard and both preselected images stay hidden, so the
            // test lights only one mode image.
            this.SetActive(_descAutoSpeedMode.AutoCruise, false);
            this.SetActive(_descAutoSpeedMode.Off, state);
            this.SetActive(_descAutoSpeedMode.AutoRetard, false);
            this.SetActive(_descAutoSpeedMode.RetarderIcon, state);
            this.SetActive(_descAutoSpeedMode.AutoRetardPreselected, false);
            this.SetActive(_descAutoSpeedMode.AutoCruisePreselected, false);

            foreach (var t in _descAutoSpeedMode.KmPerHourIconsInPanel)
                this.SetActive(t, state);

            if (_descAutoSpeedMode.TargetSpeed != null)
            {
                this.SetActive(_descAutoSpeedMode.TargetSpeed, state);
            }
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


        /// <summary>
        /// Shows the test pattern for the given number of seconds (2 at the call sites), then the
        /// live view.
        /// </summary>
        private IEnumerator InitialAnimation(float seconds)
        {
            _isInitialAnimation = true;
            ForceDisplayIndicators(true);
            yield return new WaitForSeconds(seconds);
            // The flag is cleared before DisplayIndicators because that method goes through
            // SetSpeedModeInPanel, which returns early while the flag is set.
            _isInitialAnimation = false;
            DisplayIndicators(false);
        }

        private void IsEngineRunning(DataBusObject dataBusObject)
        {
            _isEngineRunning = (bool)dataBusObject.Value;
        }

        /// <summary>
        /// Lights one mode image for the enum value on the bus. For example, Both lights AutoCruise
        /// and sets _isAutoRetarderMode, so the retarder icon shows if a target speed is set.
        /// RetarderPreSelected lights AutoRetardPreselected and clears that mode flag. A value with
        /// no case leaves every mode image hidden.
        /// </summary>
        private void SetSpeedModeInPanel(DataBusObject dataBusObject)
        {
            if (_keyState != -1 && !_isInitialAnimation)
            {
                // The image lit before is found by its alpha and hidden first, so switching modes
                // does not leave two images lit.
                if (ActiveImage() != null)
                    SetActive(ActiveImage(), false);

                VehicleDynamics.PreselectionAutoSpeedMode preselectionSpeedMode = (VehicleDynamics.PreselectionAutoSpeedMode)dataBusObject.Value;
                _isAutoRetarderMode = (preselectionSpeedMode == VehicleDynamics.PreselectionAutoSpeedMode.Retarder || preselectionSpeedMode == VehicleDynamics.PreselectionAutoSpeedMode.Both);

                switch (preselectionSpeedMode)
                {
                    case VehicleDynamics.PreselectionAutoSpeedMode.Retarder:
                        SetActive(_descAutoSpeedMode.AutoRetard, true);
                        break;

                    case VehicleDynamics.PreselectionAutoSpeedMode.Off:
                        SetActive(_descAutoSpeedMode.Off, true);
                        break;

                    case VehicleDynamics.PreselectionAutoSpeedMode.Cruise:
                    case VehicleDynamics.PreselectionAutoSpeedMode.Both:
                        SetActive(_descAutoSpeedMode.AutoCruise, true);
                        break;

                    case VehicleDynamics.PreselectionAutoSpeedMode.CruisePreselected:
                    case VehicleDynamics.PreselectionAutoSpeedMode.BothPreselected:
                        SetActive(_descAutoSpeedMode.AutoCruisePreselected, true);
                        break;

                    case VehicleDynamics.PreselectionAutoSpeedMode.RetarderPreSelected:
                        SetActive(_descAutoSpeedMode.AutoRetardPreselected, true);
                        break;
                }
                SetActive(_descAutoSpeedMode.RetarderIcon, _isSpeedVisible && _isAutoRetarderMode);
            }
        }
                
        /// <summary>
        /// Checks Off, AutoCruise, AutoRetard, AutoCruisePreselected and AutoRetardPreselected in
        /// that order and returns the first whose colour alpha is exactly 1, or null when none is.
        /// </summary>
        private Image ActiveImage()
        {
            if (_descAutoSpeedMode.Off.color.a == 1)
            {
                return _descAutoSpeedMode.Off;
            }
            if (_descAutoSpeedMode.AutoCruise.color.a == 1)
            {
                return _descAutoSpeedMode.AutoCruise;
            }
            if (_descAutoSpeedMode.AutoRetard.color.a == 1)
            {
                return _descAutoSpeedMode.AutoRetard;
            }
            if (_descAutoSpeedMode.AutoCruisePreselected.color.a == 1)
            {
                return _descAutoSpeedMode.AutoCruisePreselected;
            }
            if (_descAutoSpeedMode.AutoRetardPreselected.color.a == 1)
            {
                return _descAutoSpeedMode.AutoRetardPreselected;
            }
            return null;
        }

        private void setDefaultSpeedModeInPanel()
        {
            this.SetActive(_descAutoSpeedMode.Off, true);
            this.SetActive(_descAutoSpeedMode.AutoCruise, false);
            this.SetActive(_descAutoSpeedMode.AutoRetard, false);
            this.SetActive(_descAutoSpeedMode.AutoCruisePreselected, false);
            this.SetActive(_descAutoSpeedMode.AutoRetardPreselected, false);
        }

        private void SetTargetSpeedInPanel(DataBusObject dataBusObject)
        {
            if (_keyState != -1 && !_isInitialAnimation)
                SetActive(_descAutoSpeedMode.TargetSpeed, _isSpeedVisible);
            // The text is updated even while the readout is hidden or the animation runs, so it is
            // current when the readout next appears. FloorToInt rounds down: 37.9 gives "37" and
            // -0.5 gives "-1".
            _descAutoSpeedMode.TargetSpeed.text = Mathf.FloorToInt((float)dataBusObject.Value).ToString();
        }

        private void IsSpeedSetable(DataBusObject dataBusObject)
        {
            _isSpeedVisible = (bool)dataBusObject.Value;
            // The readout is shown or hidden at once unless the key is -1 or the startup animation
            // is running.
            if (_keyState != -1 && !_isInitialAnimation)
                SetActive(_descAutoSpeedMode.TargetSpeed, _isSpeedVisible);
        }

        private void IsRetarderActive(DataBusObject dataBusObject)
        {
            _isSpeedVisible = (bool)dataBusObject.Value;

            if (_keyState != -1 && !_isInitialAnimation)
                SetActive(_descAutoSpeedMode.RetarderIcon, _isSpeedVisible && _isAutoRetarderMode);

        }

        private void IsRetarderPedalPressed(DataBusObject obj)
        {
            float value = (float)obj.Value;

            if (_keyState != -1 && !_isInitialAnimation)
                SetActive(_descAutoSpeedMode.RetarderIcon, value > 0.01f);
        }
        private void IndicatorsTest(DataBusObject obj)
        {
            // A lamp test that arrives during the startup animation is ignored. True forces the
            // test pattern, and false hides it and, when the key is not -1, redraws the live view.
            if (_isInitialAnimation)
            {
                return;
            }

            var state = (bool)obj.Value;

            ForceDisplayIndicators(state);

            if (!state && _keyState != -1)
            {
                DisplayIndicators(false);
            }
        }

    }
}
