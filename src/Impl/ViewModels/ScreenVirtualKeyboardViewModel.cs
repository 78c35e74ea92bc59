/*
 * Maps a 25-key on-screen keyboard to note numbers. Key presses go to the keyboard model as notes,
 * and notes the processor reports back light up the matching keys. The octave shift moves both
 * mappings by 12 per step. Each direction remembers the pitch it used, so a release or note-off
 * reaches the same key after the shift changes. Connect must run for highlights to follow
 * processor notes.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using System.Collections.Generic;
    using Common;
    using Common.Base;
    using Common.ModelBase;
    using Models;
    using Models.ParameterEditor;

    internal class ScreenVirtualKeyboardViewModel
    {
        private readonly ScreenVirtualKeyboardModel keyboardModel;

        private const int NoteKeyNum = 25;

        /// <summary>
        /// Key 0 is note 48 at octave shift 0.
        /// </summary>
        private const int BaseNotePitch = 48;

        public PBoolean PanelVisible
            => CommonConfigModel.Instance.IsScreenKeyboardVisible;

        public IForegroundPaneManager PaneManager { get; set; }

        public PBoolean GuardPaneVisible => PaneManager.KeyboardGuardPaneVisible;

        public VirtualNoteKeyViewModel[] NoteKeys { get; }

        public VirtualNoteKeyViewModel DummyNoteKey { get; } = new VirtualNoteKeyViewModel(-1);

        public ParameterModel OctaveShiftSlot => keyboardModel.OctaveShiftSlot;

        public ScreenVirtualKeyboardViewModel(ScreenVirtualKeyboardModel keyboardModel)
        {
            this.keyboardModel = keyboardModel;
            NoteKeys = ArrayUtils.InitArray(NoteKeyNum, i => new VirtualNoteKeyViewModel(i));
        }

        /// <summary>
        /// Keyed by pitch; holds the key index each lit note was mapped to when it started.
        /// </summary>
        private Dictionary<int, int> VoicingNotePitchToKeyIndexAssigns
            = new Dictionary<int, int>();

        public void Connect()
        {
            keyboardModel.ProcessorNoteArrived += UpdateProcessorNoteState;
        }

        public void Disconnect()
        {
            keyboardModel.ProcessorNoteArrived -= UpdateProcessorNoteState;
        }

        public void SendVirtualKeyboardNote(int keyIndex, bool state)
        {
            // keyIndex must be below 25.
            Utils.Confirm(keyIndex < NoteKeyNum);
            VirtualNoteKeyViewModel key = NoteKeys[keyIndex];

            // note-on
            if (key.VoicingNoteNumber == -1 & state)
            {
                // A press on a silent key sounds BaseNotePitch plus the index plus 12 per octave
                // shift, so key 3 with shift 1 gives 48 + 3 + 12 = 63; pressing a key that is
                // already sounding sends nothing.
                int noteNumber = BaseNotePitch + keyIndex + keyboardModel.OctaveShift * 12;
                keyboardModel.SendNote(noteNumber, state: true, velocity: -1);
                key.VoicingNoteNumber = noteNumber;
            }

            // note-off
            if (key.VoicingNoteNumber != -1 && !state)
            {
                // Releases the stored pitch rather than recomputing it, so a shift changed while
                // the key is held still turns off the right note.
                int noteNumber = key.VoicingNoteNumber;
                keyboardModel.SendNote(noteNumber, state: false, velocity: -1);
                key.VoicingNoteNumber = -1;
            }
        }

        private void UpdateProcessorNoteState(int notePitch, bool state)
        {
            // note-on
            if (state)
            {
                // For example, pitch 60 with shift 0 gives index 12; pitch 47 gives -1 and pitch
                // 73 gives 25, both outside 0 to 24 and so ignored.
                int keyIndex = notePitch - (BaseNotePitch + keyboardModel.OctaveShift * 12);

                // ignore out of bounds
                if (Nums.IsInRange(keyIndex, 0, NoteKeyNum - 1))
                {
                    NoteKeys[keyIndex].IsHighlighted.Value = true;
                    VoicingNotePitchToKeyIndexAssigns[notePitch] = keyIndex;
                }
            }

            // note-off
            else if (VoicingNotePitchToKeyIndexAssigns.ContainsKey(notePitch))
            {
                // Only pitches that lit a key are stored here, so a note-off for an ignored pitch
                // does nothing.
                int keyIndex = VoicingNotePitchToKeyIndexAssigns[notePitch];
                NoteKeys[keyIndex].IsHighlighted.Value = false;
                VoicingNotePitchToKeyIndexAssigns.Remove(notePitch);
            }
        }
    }
}
