/*
 * Stand-in for the native synthesizer host: its handler, which prints each call it gets as
 * "host: <Method> <args>". Its array data answer as an idle engine would, with the notes in
 * VoiceNotes sounding on the six voices.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using ArcTraxEditor.RootComWrapper;

namespace SynthHostStandIn
{
    public class PrintingHostHandler : IAxeEditorHostHandler
    {
        readonly TextWriter output;

        /// <summary>The note that each voice plays, -1 for a silent voice.</summary>
        public float[] VoiceNotes { get; } = { -1, -1, -1, -1, -1, -1 };

        public PrintingHostHandler(TextWriter output)
        {
            this.output = output;
        }

        void Print(string method, params object[] args)
        {
            output.WriteLine(string.Join(" ", new[] { "host:", method }.Concat(args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)))));
        }

        public void ParamEditBegin(int paramId) => Print(nameof(ParamEditBegin), paramId);

        public void ParamEditEnd(int paramId) => Print(nameof(ParamEditEnd), paramId);

        public void ParamEditPerform(int paramId, double value) => Print(nameof(ParamEditPerform), paramId, value);

        public void GetArrayDataValues(int paramId, nint pDataBuf, uint systemTick)
        {
            Print(nameof(GetArrayDataValues), paramId, systemTick);
            float[] values = (DataArrayId)paramId switch
            {
                DataArrayId.SynthesizerCommonStates => new float[4],
                DataArrayId.VoiceAssingedNoteNumbers => VoiceNotes,
                DataArrayId.MotionKnobDisplayLevels => ParamDefTables.MotionParameterPrids.SelectMany(prid => new[] { (float)prid, 0f }).ToArray(),
                _ => new float[21],
            };
            Marshal.Copy(values, 0, pDataBuf, values.Length);
        }

        public ulong GetAudioTaskElapsedClock()
        {
            Print(nameof(GetAudioTaskElapsedClock));
            return 0;
        }

        public void RequestResizeView() => Print(nameof(RequestResizeView));

        public void SendPlayingNote(int noteNumber, bool state, double velocity) => Print(nameof(SendPlayingNote), noteNumber, state, velocity);
    }
}
