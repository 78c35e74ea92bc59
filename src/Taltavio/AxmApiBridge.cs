/*
 * The managed side of how a plug-in host and the synthesizer editor talk: parameter descriptions,
 * the editor root the host drives, the handler the editor calls back into, and views over
 * audio-out and MIDI-in device selection. The host hands over every parameter description and its
 * handler in one Initialize call, then reads and writes values by integer id. The editor reports
 * user edits through ParamEditBegin, ParamEditPerform and ParamEditEnd, keyed by the same ids.
 * Full state moves as a single byte array each way.
 */
namespace ArcTraxEditor.Taltavio
{
    public sealed class AxmParameterInfo
    {
        public int ParameterId { get; set; }
        public string ParameterName { get; set; }
        public double DefaultValue { get; set; }
        public int StepCount { get; set; }
        public bool IsProgramData { get; set; }
        public bool IsExposed { get; set; }
        public int[] SelectionValueCodes { get; set; }
        public string[] SelectionDisplayTexts { get; set; }
        public int AltStepCount { get; set; }
    }

    public interface IAxmSynthesizerEditorRoot
    {
        bool PreInitialize_GetParameterExposureOption();
        /// <summary>
        /// Unlike the COM root, which receives descriptions one at a time before initialization,
        /// this form takes the whole array at once.
        /// </summary>
        void Initialize(IAxmEditorHostHandler hostHandler, AxmParameterInfo[] parameterInfos, bool isVstMode, string hostName, string appVersionName, bool is64bit);
        void Terminate();
        void GetDesiredEditorSize(out int w, out int h);
        void OnEditorSizeChangedByHost(int width, int height);
        void OpenEditor(nint hwndPtr);
        void CloseEditor();
        System.Windows.Controls.UserControl GetRootPane();
        double GetParameter(int paramId);
        void SetParameter(int paramId, double value);
        void StartSession();
        void EndSession();
        byte[] GetStateData();
        void SetStateData(byte[] dataBytes);
    }

    public interface IAxmEditorHostHandler
    {
        void ParamEditBegin(int paramId);
        void ParamEditEnd(int paramId);
        void ParamEditPerform(int paramId, double value);
        /// <summary>
        /// The caller supplies the float buffer to fill, where the COM handler passes a raw pointer
        /// instead.
        /// </summary>
        void GetArrayDataValues(int id, float[] buffer, uint systemTick);
        ulong GetAudioTaskElapsedClock();
        void RequestResizeView();
        void SendPlayingNote(int noteNumber, bool state, double velocity);
    }

    public interface IAudioOutDeviceHub1ForDeviceSelectorView
    {
        event System.Action AllDeviceEntriesChanged;
        event System.Action CurrentDeviceEntryChanged;
        event System.Action AudioOutSetupPropertiesChanged;
        string[] AllDeviceEntryNames { get; }
        string CurrentDeviceEntryName { get; set; }
        int[] AllBufferLengthSelectionSources { get; }
        int BufferLengthMs { get; set; }
        int SampleRate { get; }
        int FrameLength { get; }
        ulong ElapsedClockValueCode { get; }
    }

    public interface IMidiInDeviceHub1ForDeviceSelectorView
    {
        event System.Action AllDeviceEntriesChanged;
        event System.Action CurrentDeviceEntryChanged;
        string[] AllDeviceEntryNames { get; }
        string CurrentDeviceEntryName { get; set; }
    }
}
