/*
 * Static tables describing synth parameters: which parameter IDs are single settings and which are
 * motion parameters, step counts per pitch mode, octave offsets for the screen keyboard and labels
 * per effect type. ParamDefs packs a parameter ID and a sub-ID into one sequential number and
 * splits it again.
 */
using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.Base;
using System.Collections.Generic;
using System.Windows;

namespace ArcTraxEditor.Impl.Models.ParameterEditor
{
	//*******************************************************

	internal static class ParamDefTables
	{
		/// <summary>
		/// Matches the 19 entries listed in MotionParameterPrids.
		/// </summary>
		public const int MotionParamNum = 19;

		public static PRID[] SingleParameterPrids = {
																PRID.MasterVolume,
																PRID.ScreenKeyboardOctaveShift,
																PRID.Osc1Wave, PRID.Osc1PitchMode, PRID.Osc1ColorMode, PRID.Osc1PileMode,
																PRID.Osc2Wave, PRID.Osc2PitchMode, PRID.Osc2ColorMode, PRID.Osc2PileMode,
																PRID.FilterType, PRID.FilterTrack,
																PRID.AmpType, PRID.EffectTypeA, PRID.EffectIsOnA, PRID.EffectTypeB, PRID.EffectIsOnB, PRID.DriveType,
																PRID.ProgramVolume, PRID.GlideRate, PRID.MonoVoiceMode, PRID.PitchBendRange,
																PRID.VelocityToVolume,
			};

		public static PRID[] MotionParameterPrids = {
																PRID.Osc1Pitch, PRID.Osc1Color, PRID.Osc1Pile, PRID.Osc1Volume,
																PRID.Osc2Pitch, PRID.Osc2Color, PRID.Osc2Pile, PRID.Osc2Volume,
																PRID.FilterCutoff, PRID.FilterPeak,
																PRID.AmpVolume, PRID.AmpDuration,
																PRID.DriveLevel,
																PRID.EffectParamA0, PRID.EffectParamA1, PRID.EffectParamA2,
																PRID.EffectParamB0, PRID.EffectParamB1, PRID.EffectParamB2,
			};
	}

	//

	internal class PitchModeSource
	{
		public PitchModeSource()
		{
		}

		/// <summary>
		/// Octave and Semi modes move in 6 and 24 steps. Fine and Fixed use 0, which
		/// ParameterConverter treats as unstepped.
		/// </summary>
		public static Dictionary<PkPitchMode, int> StepCountMap = new Dictionary<PkPitchMode, int>() {
			{ PkPitchMode.Octave, 6 },
			{ PkPitchMode.Semi, 24 },
			{ PkPitchMode.Fine, 0 },
			{ PkPitchMode.Fixed, 0 },
		};
	}

	internal class ScreenKeyboardOctaveShiftSource
	{
		public ScreenKeyboardOctaveShiftSource()
		{
		}

		/// <summary>
		/// Maps each shift choice to whole octaves; the keyboard model multiplies the result by 12
		/// semitones.
		/// </summary>
		public static Dictionary<PkScreenKeyboardOctaveShift, int> OctaveShiftMap = new Dictionary<PkScreenKeyboardOctaveShift, int>() {
			{ PkScreenKeyboardOctaveShift.Minus2, -2 },
			{ PkScreenKeyboardOctaveShift.Minus1, -1 },
			{ PkScreenKeyboardOctaveShift.Zero, 0 },
			{ PkScreenKeyboardOctaveShift.Plus1, 1 },
			{ PkScreenKeyboardOctaveShift.Plus2, 2 },
		};
	}

	internal class EffectTypeSource
	{
		public EffectTypeSource()
		{
		}

		/// <summary>
		/// Every effect type maps to three labels.
		/// </summary>
		public static Dictionary<PkEffectType, string[]> EffectParamNamesMap = new Dictionary<PkEffectType, string[]>() {
			{ PkEffectType.None, new string[] { "---", "---", "---" } },
			{ PkEffectType.Delay, new string[] { "time", "feed", "mix" } },
			{ PkEffectType.Reverb, new string[] { "time", "feed", "mix" } },
			{ PkEffectType.Chorus, new string[] { "rate", "depth", "mix" } },
			{ PkEffectType.Phaser, new string[] { "depth", "feed", "mix" } },
			{ PkEffectType.Flanger, new string[] { "time", "feed", "mix" } },
			{ PkEffectType.TempoDelay, new string[] { "step", "feed", "mix" } },
		};
	}

	internal static class ParamDefs
	{
		public const int PridNumReserved = 70;
		public const int PmidNumReserved = 32;

		/// <summary>
		/// 70 × 32 = 2240 sequential IDs, the range GetSeqId produces for in-range inputs.
		/// </summary>
		public const int ParamSpaceNum = PridNumReserved * PmidNumReserved;

		public static int GetSeqId(PRID prid, PMID pmid = PMID.PlainLevel)
		{
			// Example: PRID value 3 with PMID value 2 gives 3 * 32 + 2 = 98. GetPrid(98) = 3 and
			// GetPmid(98) = 2 recover them, which holds only while the PMID value stays below 32.
			int seqId = (int)prid * PmidNumReserved + (int)pmid;
			return seqId;
		}

		public static PRID GetPrid(int seqId)
		{
			return (PRID)(seqId / PmidNumReserved);
		}

		public static PMID GetPmid(int seqId)
		{
			return (PMID)(seqId % PmidNumReserved);
		}
	}
}
