/*
 * Holds one on-screen key's index, its highlight flag for processor notes, and the pitch it is
 * sounding, which is -1 when the key is silent.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using Common.ModelBase;

    internal class VirtualNoteKeyViewModel : CustomBindableBase
    {
        public int KeyIndex { get; }

        public PBoolean IsHighlighted { get; } = new PBoolean(false);

        public int VoicingNoteNumber { get; set; } = -1;

        public VirtualNoteKeyViewModel(int keyIndex)
        {
            KeyIndex = keyIndex;
        }
    }
}
