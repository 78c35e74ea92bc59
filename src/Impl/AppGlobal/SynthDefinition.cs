/*
 * Fixed synthesizer constants: display name and a voice count of six.
 */
namespace ArcTraxEditor.Impl.AppGlobal
{
    internal static class SynthDefinition
    {
        public const string SynthName = "ArcTrax";

        public const int MaxVoiceNum = 6;
    }
}
