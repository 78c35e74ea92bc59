/*
 * Handles note input from the on-screen and computer keyboards and reports which notes the sound
 * engine is playing. Key presses are mapped to note numbers and sent to the host handler.
 * sendingNotes, shared by key and MIDI input, prevents duplicate note-on and note-off messages.
 * ProcessAnimationFrame polls the engine's per-voice note numbers and raises ProcessorNoteArrived
 * for each change.
 */
using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ArcTraxEditor.Impl.Models
{
	//*******************************************************

	internal static class VirtualKeyboardKeyMapDef
	{
		/// <summary>
		/// Two rows: the Z row gives offsets 0–16 and the Q row 12–28, so offsets 12–16 are
		/// reachable from both rows.
		/// </summary>
		public static Dictionary<Key, int> NoteKeyMap = new Dictionary<Key, int>() {
			{ Key.Z, 0 },
			{ Key.S, 1 },
			{ Key.X, 2 },
			{ Key.D, 3 },
			{ Key.C, 4 },
			{ Key.V, 5 },
			{ Key.G, 6 },
			{ Key.B, 7 },
			{ Key.H, 8 },
			{ Key.N, 9 },
			{ Key.J, 10 },
			{ Key.M, 11 },
			{ Key.OemComma, 12 },
			{ Key.L, 13 },
			{ Key.OemPeriod, 14 },
			{ Key.Oem1, 15 },
			{ Key.Oem2, 16 },

			{ Key.Q, 12 },
			{ Key.D2, 13 },
			{ Key.W, 14 },
			{ Key.D3, 15 },
			{ Key.E, 16 },
			{ Key.R, 17 },
			{ Key.D5, 18 },
			{ Key.T, 19 },
			{ Key.D6, 20 },
			{ Key.Y, 21 },
			{ Key.D7, 22 },
			{ Key.U, 23 },
			{ Key.I, 24 },
			{ Key.D9, 25 },
			{ Key.O, 26 },
			{ Key.D0, 27 },
			{ Key.P, 28 },
		};
	}

	internal class ScreenVirtualKeyboardModel
	{
		public const int BaseNotePitch = 48;

		private IAxmEditorHostHandler hostHandler;

		public IAppDialogSupport AppDialog { get; set; }

		public ParameterModel OctaveShiftSlot { get; }
		public int OctaveShift => ScreenKeyboardOctaveShiftSource.OctaveShiftMap[(PkScreenKeyboardOctaveShift)OctaveShiftSlot.SelectionEnumValueCode];

		private const int MaxVoiceNum = 6;

		/// <summary>
		/// -1 marks a voice with no note. The float buffer receives the host's values each frame.
		/// </summary>
		private int[] voiceAssignedNotes = ArrayUtils.InitArray(MaxVoiceNum, () => -1);
		private float[] bufferVoiceAssignedNotes = new float[MaxVoiceNum];

		private List<int> sendingNotes = new List<int>();
		private Dictionary<int, int> keyIndexToSendingNoteMap = new Dictionary<int, int>();

		//

		public ScreenVirtualKeyboardModel(ParameterEditorModel paramEditorModel, IAxmEditorHostHandler hostHandler)
		{
			OctaveShiftSlot = paramEditorModel.GetParamModel(PRID.ScreenKeyboardOctaveShift, PMID.PlainLevel);
			this.hostHandler = hostHandler;
		}

		public event System.Action<int, bool> ProcessorNoteArrived;

		public void ProcessAnimationFrame()
		{
			hostHandler.GetArrayDataValues((int)DataArrayId.VoiceAssingedNoteNumbers, bufferVoiceAssignedNotes, 0);
			for (int vi = 0; vi < MaxVoiceNum; ++vi) {
				int pitch = (int)bufferVoiceAssignedNotes[vi];
				if (voiceAssignedNotes[vi] != pitch) {
					int pitchA = voiceAssignedNotes[vi];
					int pitchB = pitch;
					// A changed slot first releases the old note, then announces the new one. A
					// slot going from 60 to 64 raises (60, false) then (64, true).
					if (pitchA != -1) {
						ProcessorNoteArrived?.Invoke(pitchA, false);
					}
					if (pitchB != -1) {
						ProcessorNoteArrived?.Invoke(pitchB, true);
					}
					voiceAssignedNotes[vi] = pitch;
				}
			}
		}

		public void SendNote(int notePitch, bool state, double velocity = -1)
		{
			if (state) {
				if (!sendingNotes.Contains(notePitch)) {
					hostHandler.SendPlayingNote(notePitch, true, velocity);
					sendingNotes.Add(notePitch);
				}
			}
			else {
				if (sendingNotes.Contains(notePitch)) {
					hostHandler.SendPlayingNote(notePitch, false, velocity);
					sendingNotes.Remove(notePitch);
				}
			}
		}

		public void HandleVirtualKeyInput(Key virtualKey, bool state)
		{
			if (state) {
				// Only presses are blocked while a dialog is open, so keys held before it opened
				// can still be released.
				if (AppDialog != null && AppDialog.IsOpen) {
					return;
				}
			}

			var nkm = VirtualKeyboardKeyMapDef.NoteKeyMap;
			if (nkm.ContainsKey(virtualKey)) {
				int keyInd = nkm[virtualKey];
				if (state) {
					if (keyIndexToSendingNoteMap.ContainsKey(keyInd)) {
						return;
					}
					// Example: octave shift -1 and key S (offset 1) give 48 - 12 + 1 = 37. The
					// note is stored per offset, so the release sends the same note even if the
					// shift changed meanwhile.
					int note = BaseNotePitch + OctaveShift * 12 + keyInd;
					SendNote(note, true);
					keyIndexToSendingNoteMap.Add(keyInd, note);
				}
				else {
					if (keyIndexToSendingNoteMap.ContainsKey(keyInd)) {
						int note = keyIndexToSendingNoteMap[keyInd];
						SendNote(note, false);
						keyIndexToSendingNoteMap.Remove(keyInd);
					}
				}
			}
		}

		public void HandleMidiNote(bool state, int notePitch, double velocity)
		{
			if (state) {
				SendNote(notePitch, true, velocity);
			}
			else {
				SendNote(notePitch, false, velocity);
			}
		}

		public void StopAllVirtualNotes()
		{
			// Iterates over a copy because SendNote removes from sendingNotes. This also releases
			// notes that arrived through HandleMidiNote.
			sendingNotes.ToArray().Iter(note => SendNote(note, false));
			keyIndexToSendingNoteMap.Clear();
		}
	}
}
