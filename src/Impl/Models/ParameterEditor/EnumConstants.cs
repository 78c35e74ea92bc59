/*
 * Integer identifiers shared by the editor: state ids, data array ids, program parameter ids
 * (PRID), the PMID set and the value codes of selection parameters. Most values are explicit, so
 * reordering or inserting members does not change the numbers.
 */
namespace ArcTraxEditor.Impl.Models.ParameterEditor
{
    // enum Id pool for:
    //
    // - param editor values ( paramId<-->paramValue )
    // - states that consist various editor ui (xxxStateId<-->stateValue)
    //

    internal enum CommonStateId
    {
        // states that are invariable within a context

        VoiceState,

        DisplayOutputLevel,
    }

    internal enum DataArrayId
    {
        // data array values that are invariable within a context

        SynthesizerCommonStates = 9,

        VoiceAssingedNoteNumbers = 10,

        MotionKnobDisplayLevels = 11,

        MotionWaveshapePoints = 12,
    }

    internal enum PRID
    {
        // ----- raw (hidden) program rpml contents -----

        Raw_ProgramSelection_Reserved = 1,

        /// <summary>
        /// Each oscillator base equals that oscillator's Wave id, and its other parameters follow
        /// at fixed offsets, e.g. Osc2Base 20 plus 2 gives Osc2Pitch 22. Because two names share
        /// each of these values, converting 10 or 20 back to text may yield either name.
        /// </summary>
        Osc1Base = 10,

        Osc2Base = 20,

        // ----- native program parameters -----

        MasterVolume = 2,

        ScreenKeyboardOctaveShift = 5,

        RelayPitchBend = 6,

        RelayModWheel = 7,

        RelayPolyPressure = 8,

        RelayAfterTouch = 9,

        Osc1Wave = 10,

        Osc1PitchMode = 11,

        Osc1Pitch = 12,

        Osc1ColorMode = 13,

        Osc1Color = 14,

        Osc1PileMode = 15,

        Osc1Pile = 16,

        Osc1Volume = 17,

        Osc2Wave = 20,

        Osc2PitchMode = 21,

        Osc2Pitch = 22,

        Osc2ColorMode = 23,

        Osc2Color = 24,

        Osc2PileMode = 25,

        Osc2Pile = 26,

        Osc2Volume = 27,

        FilterType = 30,

        FilterCutoff = 31,

        FilterPeak = 32,

        FilterTrack = 33,

        AmpType = 35,

        AmpVolume = 36,

        AmpDuration = 37,

        EffectTypeA = 40,

        EffectParamA0 = 41,

        EffectParamA1 = 42,

        EffectParamA2 = 43,

        EffectIsOnA = 44,

        DriveType = 45,

        DriveLevel = 46,

        ProgramVolume = 50,

        GlideRate = 51,

        MonoVoiceMode = 52,

        PitchBendRange = 58,

        VelocityToVolume = 59,

        EffectTypeB = 65,

        EffectParamB0 = 66,

        EffectParamB1 = 67,

        EffectParamB2 = 68,

        EffectIsOnB = 69,

        /// <summary>
        /// One past the highest id, 69.
        /// </summary>
        ReservedPridNum = 70,
    }

    internal enum PMID
    {
        PlainLevel = 0,
        /// <summary>
        /// Deprecated slots keep their numbers so the later values stay where they are; 9 and 16
        /// are unused.
        /// </summary>
        __Deprecated_PlainLevel0 = 1,
        IsMotionOn = 2,
        MotionLevel0 = 3,
        MotionLevel1 = 4,
        MotionTime = 5,
        OutputLevel = 6,
        __Deprecated_IsRepeated = 7,
        MotionWave = 8,
        ExcSource = 10,
        ExcLevel0 = 11,
        ExcLevel1 = 12,
        IsSyncMode = 13,
        MapMode = 14,
        WaveTweak = 15,
        LoopMode = 17,
        LoopLevel = 18,
        __Deprecated_RandMode = 19,

        ReservedPmidNum = 32,
    }
    
    /// <summary>
    /// Codes start at 8, so Zero is 10 and the shift in octaves is the code minus 10.
    /// </summary>
    internal enum PkScreenKeyboardOctaveShift
    {
        Minus2 = 8,
        Minus1,
        Zero,
        Plus1,
        Plus2,
    }

    internal enum PkEffectType
    {
        Null = -1,
        None = 0,
        /// <summary>
        /// Unnumbered members count up: Chorus is 11 through TempoDelay at 15, then DeepFlanger is
        /// 18 after Stereo at 17.
        /// </summary>
        Delay = 10,
        Chorus,
        Phaser,
        Flanger,
        Reverb,
        TempoDelay,
        RingMod = 16,
        Stereo = 17,
        DeepFlanger,
    }

    internal enum PkPitchMode
    {
        /// <summary>
        /// Null at -1 is kept apart from every real mode; Semi and Fine are 11 and 12.
        /// </summary>
        Null = -1,
        Octave = 10,
        Semi,
        Fine,
        Fixed = 15,
    }
}
