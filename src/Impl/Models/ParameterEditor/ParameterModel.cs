using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using System;
using System.Windows.Input;

namespace ArcTraxEditor.Impl.Models.ParameterEditor
{
    /// <summary>
    /// Model for a single synth parameter, which can be a knob, button, or selection box.
    /// At editor GUI's init time, data context for a ParameterModel object is dynamically specified
    /// for parameter editing views, such as knobs and buttons.
    /// NormValue property is synchronized with the host through the 'host handler'.
    /// </summary>
    class ParameterModel : CustomBindableBase
    {
        AxmParameterInfo paramInfo;
        IAxmEditorHostHandler hostHandler;

        public AxmParameterInfo ParamInfo { get { return paramInfo; } }
        int paramId { get { return paramInfo.ParameterId; } } //shortcut to access parameterId

        public bool NotifyParameterChangeToHostEnabled { get; set; } = true;

        #region Properties
        //Properties are subscribed by ui views through data binding mechanism of WPF.

        //Tracks VALUE change, not touch.
        public event Action ValueChanged;

        double normValue;
        //Normalized value for the associated synth parameter.
        //Setting a value to this property will call ParamEditPerform method of the host handler
        //to notify the value to the sound engine.
        public double NormValue
        {
            get { return normValue; }
            set
            {
                double quantizedValue = stepCount == 0 ? value : Math.Round(value * stepCount) / stepCount;

                if (normValue != quantizedValue)
                {
                    //Update the parameter value of the model and VST.
                    normValue = quantizedValue;

                    //notice the changes of value
                    ValueChanged?.Invoke();
                    Notify("NormValue");
                    Notify("BoolValue");
                    Notify("SelectionIndexValue");
                    Notify("DisplayText");

                    if (NotifyParameterChangeToHostEnabled)
                    {
                        hostHandler.ParamEditPerform(paramId, normValue);
                    }

                }
            }
        }

        //Shortcut of NormValue for those object expresses two-positions toggle state.
        public bool BoolValue
        {
            get { return normValue > 0.5; }
            set { NormValue = value ? 1 : 0; }
        }

        int stepCount;
        public int StepCount
        {
            get { return stepCount; }
            set
            {
                if (stepCount != value)
                {
                    stepCount = value;
                    NormValue = NormValue;//to quantize the value to the new step count
                    //the value may stay the same, so the properties that rest on the step count are notified here
                    Notify("StepCount");
                    Notify("SelectionIndexValue");
                    Notify("DisplayText");
                }
            }
        }

        //substantial value for enum-type parameters.
        public int SelectionIndexValue
        {
            get { return ParameterConverter.NormValueToIndexValue(normValue, stepCount); }
            set
            {
                if (value == -1) return;
                NormValue = ParameterConverter.IndexValueToNormValue(value, stepCount);
            }
        }

        public int SelectionEnumValueCode
        {
            get { return ParamInfo.SelectionValueCodes[SelectionIndexValue]; }
        }

        //selection source of the selection box
        public string[] SelectionSourceTexts { get { return ParamInfo.SelectionDisplayTexts; } }

        public string DisplayText
        {
            get
            {
                if (stepCount > 0 && SelectionSourceTexts != null)
                {
                    return SelectionSourceTexts[SelectionIndexValue];
                }
                else
                {
                    return NormValue.ToString("0.00");
                }
            }
        }

        #endregion

        #region Commands
        //this command responds to 'lapel button' clicking event of ctrl-editor item
        public ICommand ShiftIndexForwardCommand
        {
            get { return GetCommand(ShiftIndexForward); }
        }
        void ShiftIndexForward()
        {
            SelectionIndexValue = (SelectionIndexValue + 1) % (stepCount + 1);
        }

        //this command respond to two-position toogler button touch
        public ICommand ToggleBoolStateCommand
        {
            get { return GetCommand(ToggleBoolState); }
        }

        void ToggleBoolState()
        {
            BoolValue = !BoolValue;
        }

        public ICommand ShiftIndexStopCommand
        {
            get { return GetCommand(ShiftIndexStop); }
        }

        //responds to cursor key touch
        void ShiftIndexStop(object o)
        {
            int offsetStep = int.Parse(o.ToString());

            SelectionIndexValue = (SelectionIndexValue + offsetStep).Clamp(0, stepCount);
        }

        /// <summary>
        /// EditTouched notifies the object whose value is edited to parameter editor instance.
        /// </summary>
        public event Action<ParameterModel> EditTouched;

        /// <summary>
        /// These are responding to events from ParameterKnob class in the part of views.
        /// </summary>

        public ICommand BeginEditCommand//client can use this at the start of the dragging
        {
            get { return GetCommand(BeginEdit); }
        }
        public ICommand EndEditCommand//client can use this at the end of the dragging
        {
            get { return GetCommand(EndEdit); }
        }

        public void BeginEdit()
        {
            EditTouched?.Invoke(this);
            if (paramInfo.IsExposed)
            {
                hostHandler.ParamEditBegin(paramId);
            }
        }
        public void EndEdit()
        {
            if (paramInfo.IsExposed)
            {
                hostHandler.ParamEditEnd(paramId);
            }
        }
        #endregion

        #region PublicMethod

        public void LoadDefaultValue()
        {
            NormValue = paramInfo.DefaultValue;
            StepCount = paramInfo.StepCount;
        }

        #endregion

        #region Constructor
        public ParameterModel(AxmParameterInfo paramInfo, IAxmEditorHostHandler hostHandler)
        {
            this.hostHandler = hostHandler;
            this.paramInfo = paramInfo;
            this.normValue = paramInfo.DefaultValue;
            this.stepCount = paramInfo.StepCount;
        }
        #endregion
    }
}
