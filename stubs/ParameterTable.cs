/*
 * Stand-in for the native synthesizer host: the parameter descriptions that the host hands to the
 * editor. Every id the editor looks up is here: each single parameter and relay with its plain
 * level, and each motion parameter with its fifteen motion sub-parameters. Names are
 * "<PRID name>.<PMID name>".
 */
using System.Runtime.InteropServices;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using ArcTraxEditor.RootComWrapper;
using ArcTraxEditor.Taltavio;

namespace SynthHostStandIn
{
    public static class ParameterTable
    {
        static readonly PMID[] MotionPmids =
        {
            PMID.PlainLevel, PMID.IsMotionOn, PMID.MotionLevel0, PMID.MotionLevel1, PMID.MotionTime,
            PMID.OutputLevel, PMID.MotionWave, PMID.WaveTweak, PMID.LoopMode, PMID.LoopLevel,
            PMID.IsSyncMode, PMID.MapMode, PMID.ExcLevel0, PMID.ExcLevel1, PMID.ExcSource,
        };

        static readonly PRID[] RelayPrids = { PRID.RelayPitchBend, PRID.RelayModWheel, PRID.RelayPolyPressure, PRID.RelayAfterTouch };

        static readonly PRID[] HostStatePrids = { PRID.MasterVolume, PRID.ScreenKeyboardOctaveShift };

        // selection value codes and their texts, by parameter
        static readonly Dictionary<PRID, (int[] codes, string[] texts)> SingleSelections = new()
        {
            [PRID.ScreenKeyboardOctaveShift] = (new[] { 8, 9, 10, 11, 12 }, new[] { "-2", "-1", "0", "+1", "+2" }),
            [PRID.Osc1Wave] = (new[] { 0, 1, 2, 3, 4 }, new[] { "saw", "rect", "tri", "sine", "noise" }),
            [PRID.Osc2Wave] = (new[] { 0, 1, 2, 3, 4 }, new[] { "saw", "rect", "tri", "sine", "noise" }),
            [PRID.Osc1PitchMode] = (new[] { 10, 11, 12, 15 }, new[] { "oct", "semi", "fine", "fixed" }),
            [PRID.Osc2PitchMode] = (new[] { 10, 11, 12, 15 }, new[] { "oct", "semi", "fine", "fixed" }),
            [PRID.Osc1ColorMode] = (new[] { 0, 1 }, new[] { "A", "B" }),
            [PRID.Osc2ColorMode] = (new[] { 0, 1 }, new[] { "A", "B" }),
            [PRID.Osc1PileMode] = (new[] { 0, 1 }, new[] { "A", "B" }),
            [PRID.Osc2PileMode] = (new[] { 0, 1 }, new[] { "A", "B" }),
            [PRID.FilterType] = (new[] { 0, 1 }, new[] { "LPF", "HPF" }),
            [PRID.AmpType] = (new[] { 0, 1 }, new[] { "gate", "env" }),
            [PRID.DriveType] = (new[] { 0, 1 }, new[] { "soft", "hard" }),
            [PRID.EffectTypeA] = (new[] { 0, 10, 11, 12, 13, 14, 15 }, new[] { "none", "delay", "chorus", "phaser", "flanger", "reverb", "tempo delay" }),
            [PRID.EffectTypeB] = (new[] { 0, 10, 11, 12, 13, 14, 15 }, new[] { "none", "delay", "chorus", "phaser", "flanger", "reverb", "tempo delay" }),
        };

        static readonly Dictionary<PMID, (int[] codes, string[] texts)> MotionSelections = new()
        {
            [PMID.MotionWave] = (new[] { 0, 1, 2, 3, 4 }, new[] { "linear", "stair", "corn", "shuttle", "random" }),
            [PMID.LoopMode] = (new[] { 0, 1, 2 }, new[] { "off", "loop", "bounce" }),
            [PMID.ExcSource] = (new[] { 0, 1, 2 }, new[] { "off", "velocity", "note" }),
        };

        static readonly PRID[] Toggles = { PRID.EffectIsOnA, PRID.EffectIsOnB, PRID.MonoVoiceMode };

        static readonly PMID[] MotionToggles = { PMID.IsMotionOn, PMID.IsSyncMode, PMID.MapMode };

        // a motion time in sync mode is one of these tempo steps
        static readonly int[] TempoStepCodes = Enumerable.Range(0, 16).ToArray();

        static readonly Dictionary<PRID, string> PridNames =
            Enum.GetNames<PRID>().Where(n => !n.EndsWith("Base")).ToDictionary(Enum.Parse<PRID>);

        public static string NameOf(int paramId) => $"{PridNames[ParamDefs.GetPrid(paramId)]}.{ParamDefs.GetPmid(paramId)}";

        /// <param name="exposeAll">the editor's saved option: every parameter is exposed to the host</param>
        public static AxmParameterInfo[] Build(bool exposeAll)
        {
            var infos = new List<AxmParameterInfo>();
            foreach (var prid in ParamDefTables.SingleParameterPrids.Concat(RelayPrids))
            {
                var isHostState = HostStatePrids.Contains(prid) || RelayPrids.Contains(prid);
                var info = Make(prid, PMID.PlainLevel, isProgramData: !isHostState, exposed: exposeAll || prid == PRID.MasterVolume);
                if (SingleSelections.TryGetValue(prid, out var sel)) SetSelection(info, sel.codes, sel.texts);
                if (prid == PRID.ScreenKeyboardOctaveShift) info.DefaultValue = 0.5;
                if (prid == PRID.Osc1PitchMode || prid == PRID.Osc2PitchMode) info.DefaultValue = 1.0 / 3;
                if (Toggles.Contains(prid)) info.StepCount = 1;
                if (prid == PRID.PitchBendRange) info.StepCount = 24;
                infos.Add(info);
            }
            foreach (var prid in ParamDefTables.MotionParameterPrids)
            {
                foreach (var pmid in MotionPmids)
                {
                    var info = Make(prid, pmid, isProgramData: pmid != PMID.OutputLevel, exposed: exposeAll || pmid == PMID.PlainLevel);
                    if (MotionSelections.TryGetValue(pmid, out var sel)) SetSelection(info, sel.codes, sel.texts);
                    if (MotionToggles.Contains(pmid)) { info.StepCount = 1; info.DefaultValue = 0; }
                    if (pmid == PMID.MotionTime)
                    {
                        info.SelectionValueCodes = TempoStepCodes;
                        info.SelectionDisplayTexts = TempoStepCodes.Select(c => $"{c + 1}/16").ToArray();
                        info.AltStepCount = TempoStepCodes.Length - 1;
                    }
                    infos.Add(info);
                }
            }
            return infos.ToArray();
        }

        static AxmParameterInfo Make(PRID prid, PMID pmid, bool isProgramData, bool exposed)
        {
            var id = ParamDefs.GetSeqId(prid, pmid);
            return new AxmParameterInfo
            {
                ParameterId = id,
                ParameterName = NameOf(id),
                DefaultValue = 0.5,
                IsProgramData = isProgramData,
                IsExposed = exposed,
            };
        }

        static void SetSelection(AxmParameterInfo info, int[] codes, string[] texts)
        {
            info.SelectionValueCodes = codes;
            info.SelectionDisplayTexts = texts;
            info.StepCount = codes.Length - 1;
            info.DefaultValue = 0.0;
        }

        /// <summary>
        /// The description as the native host passes it: strings and arrays in unmanaged memory
        /// that lives as long as the host.
        /// </summary>
        public static AxeParameterInfo ToNative(AxmParameterInfo info)
        {
            var codes = info.SelectionValueCodes ?? new int[0];
            var texts = (info.SelectionDisplayTexts ?? new string[0]).Select(Marshal.StringToHGlobalUni).ToArray();
            var native = new AxeParameterInfo
            {
                ParameterId = info.ParameterId,
                ParameterName = Marshal.StringToHGlobalUni(info.ParameterName),
                DefaultValue = info.DefaultValue,
                StepCount = info.StepCount,
                IsProgramData = info.IsProgramData,
                IsExposed = info.IsExposed,
                SelectionValueCodes = Marshal.AllocHGlobal(sizeof(int) * Math.Max(1, codes.Length)),
                SelectionValueCodeCount = codes.Length,
                SelectionDisplayTexts = Marshal.AllocHGlobal(IntPtr.Size * Math.Max(1, texts.Length)),
                SelectionDisplayTextCount = texts.Length,
                AltStepCount = info.AltStepCount,
            };
            Marshal.Copy(codes, 0, native.SelectionValueCodes, codes.Length);
            Marshal.Copy(texts, 0, native.SelectionDisplayTexts, texts.Length);
            return native;
        }
    }
}
