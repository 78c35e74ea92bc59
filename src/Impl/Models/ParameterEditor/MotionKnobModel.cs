/*
 * Groups the parameter models that make up one motion-capable knob, each fetched from the owning
 * editor by this knob's id and a parameter-kind id. It keeps the time parameter's step count in
 * line with the sync flag. It also tracks which of the two motion levels was touched last,
 * switching motion on whenever either one is touched. The owner's parameter dictionary must
 * already be filled when the constructor runs. Connect hooks the handlers and Disconnect unhooks
 * them, so the two calls should be paired.
 */
using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using System;

namespace ArcTraxEditor.Impl.Models.ParameterEditor
{
    class MotionKnobModel
    {
        public PRID Prid { get; }

        public ParameterModel PlainLevel { get; }
        public ParameterModel IsMotionOn { get; }
        public ParameterModel MotionLevel0 { get; }
        public ParameterModel MotionLevel1 { get; }
        public ParameterModel MotionTime { get; }

        public ParameterModel DisplayLevel { get; }
        public ParameterModel MotionWave { get; }
        public ParameterModel WaveTweak { get; }
        public ParameterModel LoopMode { get; }
        public ParameterModel LoopLevel { get; }
        public ParameterModel IsSyncMode { get; }
        public ParameterModel IsMultMode { get; }
        public ParameterModel ExcLevel0 { get; }
        public ParameterModel ExcLevel1 { get; }
        public ParameterModel ExcSource { get; }

        public event Action LastEditMotionLevelChanged;
        /// <summary>
        /// Starts as MotionLevel0 and is only ever reassigned to MotionLevel0 or MotionLevel1 by
        /// the touch handler; the change event fires only when the value actually changes.
        /// </summary>
        public ParameterModel LastEditMotionLevel { get; private set; }

        public MotionKnobModel(PRID prid, ParameterEditorModel owner)
        {
            this.Prid = prid;
            // GetParamModel indexes the owner's dictionary directly, so an id pair with no defined
            // parameter throws KeyNotFoundException here.
            this.PlainLevel = owner.GetParamModel(prid, PMID.PlainLevel);
            this.IsMotionOn = owner.GetParamModel(prid, PMID.IsMotionOn);
            this.MotionLevel0 = owner.GetParamModel(prid, PMID.MotionLevel0);
            this.MotionLevel1 = owner.GetParamModel(prid, PMID.MotionLevel1);
            this.MotionTime = owner.GetParamModel(prid, PMID.MotionTime);
            // DisplayLevel is bound to the OutputLevel parameter kind, and IsMultMode below is
            // bound to MapMode.
            this.DisplayLevel = owner.GetParamModel(prid, PMID.OutputLevel);
            this.MotionWave = owner.GetParamModel(prid, PMID.MotionWave);
            this.WaveTweak = owner.GetParamModel(prid, PMID.WaveTweak);
            this.LoopMode = owner.GetParamModel(prid, PMID.LoopMode);
            this.LoopLevel = owner.GetParamModel(prid, PMID.LoopLevel);
            this.IsSyncMode = owner.GetParamModel(prid, PMID.IsSyncMode);
            this.IsMultMode = owner.GetParamModel(prid, PMID.MapMode);
            this.ExcLevel0 = owner.GetParamModel(prid, PMID.ExcLevel0);
            this.ExcLevel1 = owner.GetParamModel(prid, PMID.ExcLevel1);
            this.ExcSource = owner.GetParamModel(prid, PMID.ExcSource);

            LastEditMotionLevel = this.MotionLevel0;

            // Runs once here so the time step count matches the loaded sync value even before
            // Connect subscribes to sync changes.
            UpdateTimeStepCount();
        }

        /// <summary>
        /// All three level models get the same count. Each StepCount setter re-quantizes its value:
        /// with sc = 12, a value of 0.51 becomes Math.Round(6.12) / 12 = 0.5. A count of 0 leaves
        /// values continuous.
        /// </summary>
        public void UpdateLevelStepCount(int sc)
        {
            PlainLevel.StepCount = sc;
            MotionLevel0.StepCount = sc;
            MotionLevel1.StepCount = sc;
        }

        public void UpdateTimeStepCount()
        {
            var sync = IsSyncMode.BoolValue;
            // When sync is on, the time parameter snaps to the AltStepCount grid; when it is off,
            // a count of 0 makes NormValue store values unquantized.
            MotionTime.StepCount = sync ? MotionTime.ParamInfo.AltStepCount : 0;
        }

        /// <summary>
        /// Touching either motion level also forces motion on. Setting BoolValue writes NormValue =
        /// 1, which reaches the host if host notification is enabled for that parameter.
        /// </summary>
        void HandleMotionLevelEditTouched(ParameterModel prm)
        {
            if (!IsMotionOn.BoolValue)
            {
                IsMotionOn.BoolValue = true;
            }
            if (LastEditMotionLevel != prm)
            {
                LastEditMotionLevel = prm;
                LastEditMotionLevelChanged?.Invoke();
            }
        }

        public void Connect()
        {
            // Each call adds the handlers again, so a second Connect without a Disconnect in
            // between would run them twice per event.
            IsSyncMode.ValueChanged += UpdateTimeStepCount;
            MotionLevel0.EditTouched += HandleMotionLevelEditTouched;
            MotionLevel1.EditTouched += HandleMotionLevelEditTouched;
        }

        public void Disconnect()
        {
            IsSyncMode.ValueChanged -= UpdateTimeStepCount;
            MotionLevel0.EditTouched -= HandleMotionLevelEditTouched;
            MotionLevel1.EditTouched -= HandleMotionLevelEditTouched;
        }
    }
}
