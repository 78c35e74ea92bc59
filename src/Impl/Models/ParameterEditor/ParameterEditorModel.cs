/*
 * Holds one ParameterModel per defined parameter, keyed by its sequential parameter id, plus
 * motion-knob groups and single-knob lookups built over that same dictionary. It moves values
 * between the host and the models, and it packs program or state data into 32-bit codes and back
 * through ParameterValueCodePacker. It can also randomize program parameters and poll the host
 * each animation frame for engine state. After Connect, the pitch and effect knobs' step counts
 * follow the selected pitch mode and effect type. AllParameterModels must be built before the knob
 * models, because those look their parameters up in it.
 */
using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ArcTraxEditor.Impl.Models.ParameterEditor
{
    /// <summary>
    /// Editor GUI intance contains this class as a data as well as its own GUI objects defined in .xaml language.
    /// </summary>
    class ParameterEditorModel
    {
        /// <summary>
        /// Used each animation frame to read engine state arrays; every ParameterModel also gets
        /// the same handler for reporting edits.
        /// </summary>
        IAxmEditorHostHandler hostHandler;

        const int MaxVoiceNum = 6;
        /// <summary>
        /// Sizes the display-level buffer as 19 (prid, level) pairs, and the frame loop reads
        /// exactly that many pairs.
        /// </summary>
        const int MotionParamNum = 19;

        #region public accessors

        public Dictionary<int, ParameterModel> AllParameterModels { get; }
        public Dictionary<PRID, MotionKnobModel> MotionKnobModels { get; }
        public Dictionary<PRID, ParameterModel> SingleKnobModels { get; }
        /// <summary>
        /// Turns the (prid, pmid) pair into a sequential id and indexes the dictionary with it; a
        /// pair with no parameter throws KeyNotFoundException.
        /// </summary>
        public ParameterModel GetParamModel(PRID prid, PMID pmid)
        {
            var paramId = ParamDefs.GetSeqId(prid, pmid);
            return AllParameterModels[paramId];
        }

        public PBoolean IsAnimating { get; } = new PBoolean(false);

        public PBoolean[] VoiceAssignStates { get; } = ArrayUtils.InitArray(MaxVoiceNum, () => new PBoolean(false));

        /// <summary>
        /// Starts at Osc1Pitch, and each frame its id is placed in the first slot of the wave-shape
        /// buffer.
        /// </summary>
        public PRID CurrentKnobPrid { get; private set; } = PRID.Osc1Pitch;

        public PDouble OutputGaugeLevel { get; } = new PDouble(0, Double.MinValue, Double.MaxValue);
        #endregion

        #region private fields
        /// <summary>
        /// These buffers are allocated once and refilled by the host on every frame. The
        /// display-level buffer holds 2 × 19 = 38 floats.
        /// </summary>
        float[] bufferSynthesizerCommonStates = new float[4];
        float[] bufferVoiceAssignedNotes = new float[MaxVoiceNum];
        float[] bufferMotionKnobDisplayLevels = new float[MotionParamNum * 2];
        float[] bufferMotionWaveShapePoints = new float[21];
        #endregion

        #region private accessor
        /// <summary>
        /// These accessors look up the dictionaries on every access, so they only work once the
        /// constructor has filled them.
        /// </summary>
        ParameterModel prmPitchMode1 { get { return SingleKnobModels[PRID.Osc1PitchMode]; } }
        MotionKnobModel mkPitch1 { get { return MotionKnobModels[PRID.Osc1Pitch]; } }

        ParameterModel prmPitchMode2 { get { return SingleKnobModels[PRID.Osc2PitchMode]; } }
        MotionKnobModel mkPitch2 { get { return MotionKnobModels[PRID.Osc2Pitch]; } }

        ParameterModel prmEffectTypeA { get { return SingleKnobModels[PRID.EffectTypeA]; } }
        ParameterModel prmEffectTypeB { get { return SingleKnobModels[PRID.EffectTypeB]; } }

        MotionKnobModel mkEffectParam0 { get { return MotionKnobModels[PRID.EffectParamA0]; } }
        #endregion

        #region Constructor
        public ParameterEditorModel(IAxmEditorHostHandler hostHandler)
        {
            this.hostHandler = hostHandler;

            AllParameterModels = ArcTraxParameterDefinitionProvider.Instance.ParameterInfos.Select(
                info => new ParameterModel(info, hostHandler)).ToDictionary(prm => prm.ParamInfo.ParameterId);

            // MotionKnobModel's constructor calls GetParamModel on this object, so this line must
            // come after AllParameterModels is assigned.
            MotionKnobModels = ParamDefTables.MotionParameterPrids.ToDictionary(
                prid => prid, prid => new MotionKnobModel(prid, this));

            // Single knobs reuse the PlainLevel models already in AllParameterModels; no new model
            // objects are created.
            SingleKnobModels = ParamDefTables.SingleParameterPrids.ToDictionary(
                prid => prid, prid => AllParameterModels[ParamDefs.GetSeqId(prid, PMID.PlainLevel)]);

            // Applies the step counts once from the freshly loaded defaults, because the change
            // handlers are only attached in Connect.
            UpdatePitchStepCount();
            UpdateEffectParamA0StepCount();

            // Values written to these relay parameters are not sent back to the host through
            // ParamEditPerform.
            new[]
            {
                PRID.RelayPitchBend, PRID.RelayModWheel, PRID.RelayAfterTouch
            }.Iter(prid => AllParameterModels[ParamDefs.GetSeqId(prid, PMID.PlainLevel)].NotifyParameterChangeToHostEnabled = false);

            // Display levels are overwritten from host data every frame; turning notification off
            // keeps those writes from being reported to the host as edits.
            MotionKnobModels.Values.Iter(mk => mk.DisplayLevel.NotifyParameterChangeToHostEnabled = false);

        }
        #endregion

        #region Public method
        /// <summary>
        /// The notification flag is saved, cleared and then restored, so a value coming from the
        /// host is stored and bound to the UI without being echoed back through ParamEditPerform.
        /// </summary>
        public void SetParameter(int paramId, double value)
        {
            Utils.Confirm(AllParameterModels.ContainsKey(paramId));
            //NOTE:Host send parameter value to editor instance
            //     when host reset to the process, host send all parameter value to editor instance.
            var p = AllParameterModels[paramId];
            var temp = p.NotifyParameterChangeToHostEnabled;
            p.NotifyParameterChangeToHostEnabled = false;
            // The NormValue setter quantizes to the model's step count, so the stored value can
            // differ from the one sent: with 4 steps, 0.3 becomes Math.Round(1.2) / 4 = 0.25.
            AllParameterModels[paramId].NormValue = value;
            p.NotifyParameterChangeToHostEnabled = temp;
        }

        public double GetParameter(int paramId)
        {
            Utils.Confirm(AllParameterModels.ContainsKey(paramId));
            return AllParameterModels[paramId].NormValue;
        }

        /// <summary>
        /// Each call adds the handlers again, so it must be paired with Disconnect.
        /// </summary>
        public void Connect()
        {
            MotionKnobModels.Values.Iter(mk => mk.Connect());

            prmPitchMode1.ValueChanged += UpdatePitchStepCount;
            prmPitchMode2.ValueChanged += UpdatePitchStepCount;
            prmEffectTypeA.ValueChanged += UpdateEffectParamA0StepCount;
        }

        public void Disconnect()
        {
            MotionKnobModels.Values.Iter(mk => mk.Disconnect());

            prmPitchMode1.ValueChanged -= UpdatePitchStepCount;
            prmPitchMode2.ValueChanged -= UpdatePitchStepCount;
            prmEffectTypeA.ValueChanged -= UpdateEffectParamA0StepCount;
        }

        /// <summary>
        /// Both oscillators are recomputed whenever either pitch mode changes.
        /// SelectionEnumValueCode maps the selected index to its enum code, and StepCountMap gives
        /// the level grid for that mode.
        /// </summary>
        void UpdatePitchStepCount()
        {

            PkPitchMode mode;

            mode = (PkPitchMode)prmPitchMode1.SelectionEnumValueCode;
            Utils.Confirm(PitchModeSource.StepCountMap.ContainsKey(mode));
            var sc1 = PitchModeSource.StepCountMap[mode];
            mkPitch1.UpdateLevelStepCount(sc1);

            mode = (PkPitchMode)prmPitchMode2.SelectionEnumValueCode;
            Utils.Confirm(PitchModeSource.StepCountMap.ContainsKey(mode));
            var sc2 = PitchModeSource.StepCountMap[mode];
            mkPitch2.UpdateLevelStepCount(sc2);

        }

        /// <summary>
        /// Only the RingMod effect type gives effect parameter A0 a stepped grid (its
        /// AltStepCount); every other type sets 0, which makes it continuous. Only effect type A is
        /// subscribed in Connect.
        /// </summary>
        void UpdateEffectParamA0StepCount()
        {
            var sc = prmEffectTypeA.SelectionEnumValueCode == (int)PkEffectType.RingMod
                   ? mkEffectParam0.PlainLevel.ParamInfo.AltStepCount : 0;
            mkEffectParam0.UpdateLevelStepCount(sc);
        }

        /// <summary>
        /// A static cache shared by all instances and built on the first call: five global
        /// parameters plus the ExcSource and MapMode entries of every motion knob.
        /// </summary>
        static int[] randomizeExcludeParameterIds;
        public void ParameterRandomize()
        {
            if (randomizeExcludeParameterIds == null)
            {
                var paramIds = new List<int>();

                new[] {
                    PRID.GlideRate, PRID.ProgramVolume, PRID.PitchBendRange, PRID.VelocityToVolume,
                    PRID.MonoVoiceMode, }.Iter(prid => paramIds.Add(ParamDefs.GetSeqId(prid, PMID.PlainLevel)));

                ParamDefTables.MotionParameterPrids.Iter(prid => {
                    paramIds.Add(ParamDefs.GetSeqId(prid, PMID.ExcSource));
                    paramIds.Add(ParamDefs.GetSeqId(prid, PMID.MapMode));
                });

                randomizeExcludeParameterIds = paramIds.ToArray();
            }

            // Each random value then passes through the NormValue setter, so it is quantized to
            // that model's current step count and reported to the host if notification is enabled.
            AllParameterModels.Values.Where(pr => pr.ParamInfo.IsProgramData)
            .Where(pr => !randomizeExcludeParameterIds.Contains(pr.ParamInfo.ParameterId))
            .Iter(pr => pr.NormValue = Nums.RandP());
        }

        public void LoadDefaultProgramData()
        {
            ImportPackedData(DefaultParameterDataProvider.Instance.DefaultParameterData);
        }

        static int[] stateExtraParamIds = null;

        /// <summary>
        /// Program data is every parameter flagged IsProgramData; state data adds the master volume
        /// and screen keyboard octave shift. The result is a lazy query over the dictionary,
        /// enumerated in the dictionary's order.
        /// </summary>
        System.Collections.Generic.IEnumerable<ParameterModel> GetDataParameters(bool isStateData)
        {
            if (stateExtraParamIds == null)
            {
                stateExtraParamIds = new[] { PRID.MasterVolume, PRID.ScreenKeyboardOctaveShift }
                .Select(prid => ParamDefs.GetSeqId(prid, PMID.PlainLevel))
                .ToArray();
            }

            return isStateData
                    ? AllParameterModels.Values.Where(pr => pr.ParamInfo.IsProgramData || stateExtraParamIds.Contains(pr.ParamInfo.ParameterId))
                    : AllParameterModels.Values.Where(pr => pr.ParamInfo.IsProgramData);
        }

        /// <summary>
        /// If the first word equals the header magic number, the third word is the format revision
        /// and four header words are skipped. Otherwise the revision is 0, which makes the packer
        /// use its older decoding. Every parameter that expects data but gets no valid code ends up
        /// at its default value.
        /// </summary>
        void ImportProgramData(uint[] codedDataArrayAll, bool isStateData)
        {
            //先頭にヘッダがついていれば取り除く
            uint revision;
            IEnumerable<uint> codedDataArray;
            var magic = codedDataArrayAll.Take(4).ToArray();
            if (magic[0] == DefaultParameterDataProvider.ProgramHeaderMagicNumber)
            {
                revision = magic[2];
                codedDataArray = codedDataArrayAll.Skip(4);
            }
            else
            {
                revision = 0;
                codedDataArray = codedDataArrayAll;
            }

            // A worklist of the ids the data should cover; each successfully read code removes its
            // id.
            var paramIds = GetDataParameters(isStateData).Select(pr => pr.ParamInfo.ParameterId).ToList();
            var cvrt = new ParameterValueCodePacker { Revision = revision };
            foreach (var coded in codedDataArray)
            {
                var paramId = cvrt.GetParameterIdFromPackedCode(coded);

                if (AllParameterModels.ContainsKey(paramId))
                {
                    var pr = AllParameterModels[paramId];

                    double parsed = cvrt.ReadParameterFromPackedDataValue(pr.ParamInfo, coded);
                    // The packer returns -1 for an enum code it doesn't know, so that parameter
                    // stays in the worklist and is later reset to its default.
                    if (parsed >= 0)//coded data might be invalid
                    {
                        pr.NormValue = parsed;
                        // List.Remove drops only the first match, so a repeated code for the same
                        // id writes the value again but removes nothing more.
                        paramIds.Remove(paramId); //remove assigned params from candidates
                    }
                }
                else
                {
                    //identify unavailable PRID and PMID
                    var prid = ParamDefs.GetPrid(paramId);
                    // Codes for the two deprecated kinds are skipped silently; any other unknown
                    // id is only traced.
                    var pmid = ParamDefs.GetPmid(paramId);
                    switch (pmid)
                    {
                        case PMID.__Deprecated_IsRepeated: continue;
                        case PMID.__Deprecated_RandMode: continue;
                    }

                    Utils.Trace($"incompatible parameter id @SynthEditParameterHost.ImportStorageData, seq:{paramId}, prid:{prid}, pmid:{pmid}");
                }
            }

            //パラメータが足りない場合は、デフォルト値を設定
            if (paramIds.Count > 0)
            {
                var lackParams = paramIds.Select(id => AllParameterModels[id]);
                Utils.Trace("lack params num:" + lackParams.Count());
                // LoadDefaultValue resets both the value and the step count to the definition's
                // defaults.
                lackParams.Iter(pr => pr.LoadDefaultValue());
            }
        }

        /// <summary>
        /// The result is the provider's header words followed by one code per data parameter. Each
        /// code uses the model's current step count, so a parameter on its alternate grid decides
        /// enum versus numeric by that count.
        /// </summary>
        uint[] ExportProgramData(bool isStateData)
        {
            var headerCodes = DefaultParameterDataProvider.Instance.MakeProgramHeaderBuffer();
            var paramCodePacker = new ParameterValueCodePacker();

            var paramCodes =
                GetDataParameters(isStateData)
                .Select(prm => paramCodePacker.WriteParameterToPackedDataValue(prm.ParamInfo, prm.StepCount, prm.NormValue));

            return headerCodes.Concat(paramCodes).ToArray();
        }

        public byte[] ExportPackedData(bool isStateData = false)
        {
            var codedDataArray = ExportProgramData(isStateData);

            // Four bytes per word; Buffer.BlockCopy copies the raw memory, so the bytes follow the
            // machine's byte order.
            byte[] dataBytes = new byte[codedDataArray.Length * 4];
            Buffer.BlockCopy(codedDataArray, 0, dataBytes, 0, dataBytes.Length);
            return dataBytes;
        }

        public void ImportPackedData(byte[] bytes, bool isStateData = false)
        {
            // Reinterprets the bytes as 32-bit words, the reverse of ExportPackedData, before
            // header detection and decoding.
            var intData = new uint[bytes.Length / 4];
            Buffer.BlockCopy(bytes, 0, intData, 0, bytes.Length);

            ImportProgramData(intData, isStateData);
        }
        #endregion


        #region work in progress
        public event Action CurrentKnobPridChanged;

        public event Action MotionWaveformShapeChanged;
        public float[] MotionWaveformShapePoints { get { return bufferMotionWaveShapePoints; } }

        /// <summary>
        /// Raises CurrentKnobPridChanged only when the id actually changes.
        /// </summary>
        public void SetCurrentKnob(PRID prid)
        {
            if (CurrentKnobPrid != prid)
            {
                CurrentKnobPrid = prid;
                CurrentKnobPridChanged?.Invoke();
            }
        }

        /// <summary>
        /// Polls four host arrays in turn. Common states give a busy flag (slot 0 above 0.5) and
        /// the output level (slot 1). A voice note number of 0 or more marks that voice as
        /// assigned. Display levels are requested with the current time. The wave-shape points
        /// follow, and MotionWaveformShapeChanged is raised on every frame, whether or not the
        /// shape changed.
        /// </summary>
        public void ProcessAnimationFrame()
        {
            // timeGetTime gives a millisecond tick count; it is passed only with the display-level
            // request.
            var hostTime = Win32Interop.timeGetTime();

            hostHandler.GetArrayDataValues((int)DataArrayId.SynthesizerCommonStates, bufferSynthesizerCommonStates, 0);
            bool busy = bufferSynthesizerCommonStates[0] > 0.5;
            float level = bufferSynthesizerCommonStates[1];
            OutputGaugeLevel.Value = level;

            hostHandler.GetArrayDataValues((int)DataArrayId.VoiceAssingedNoteNumbers, bufferVoiceAssignedNotes, 0);
            for (int v = 0; v < MaxVoiceNum; ++v)
            {
                VoiceAssignStates[v].Value = bufferVoiceAssignedNotes[v] >= 0;
            }

            IsAnimating.Value = busy;

            hostHandler.GetArrayDataValues((int)DataArrayId.MotionKnobDisplayLevels, bufferMotionKnobDisplayLevels, hostTime);
            for (int pmIdx = 0; pmIdx < MotionParamNum; ++pmIdx)
            {
                //each entry is a pair of prid and display level
                var prid = (PRID)bufferMotionKnobDisplayLevels[pmIdx * 2];
                var val = bufferMotionKnobDisplayLevels[pmIdx * 2 + 1];
                MotionKnobModels[prid].DisplayLevel.NormValue = val;
            }

            // The current knob's id is placed in slot 0 before the call fills the rest of the
            // buffer.
            bufferMotionWaveShapePoints[0] = (int)CurrentKnobPrid;
            hostHandler.GetArrayDataValues((int)DataArrayId.MotionWaveshapePoints, bufferMotionWaveShapePoints, 0);
            MotionWaveformShapeChanged?.Invoke();
        }

        #endregion
    }
}
