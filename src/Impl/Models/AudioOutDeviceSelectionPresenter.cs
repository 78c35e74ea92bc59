/*
 * Turns an audio output device hub's state into bindable display values and sends the user's
 * choices back to it. SetDeviceHub must run before Connect, which subscribes to three hub events.
 * Each handler re-reads the hub and refreshes the device list, the current device, the
 * buffer-length index or the rate and buffer texts. The load texts change only when
 * UpdateAudioTaskLoadDisplay is called with a packed counter value.
 */
using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Impl.AppGlobal;
using System;

namespace ArcTraxEditor.Impl.Models
{
	//*******************************************************

	internal class AudioOutDeviceSelectionPresenter : CustomBindableBase
	{
		private IAudioOutDeviceHub1ForDeviceSelectorView deviceHub = null;
		private string currentDeviceEntry = null;

		public static TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

		public PString SampleRateStr { get; } = new PString(FormatSampleRate(0));
		public PString BufferSizeStr { get; } = new PString(FormatBufferSize(0, 0));
		public PString LoadPercentStr { get; } = new PString(FormatLoad(TextDefs["Load_AudioTask"], 0));
		public PString PeakPercentStr { get; } = new PString(FormatLoad(TextDefs["Peak_AudioTask"], 0));

		public AudioOutDeviceSelectionPresenter()
		{
		}

		private static string FormatSampleRate(int srate)
		{
			string s1 = TextDefs["SampleRate"];
			// 48000 gives "48" and 44100 gives "44.1", because "#.#" drops a trailing zero
			// decimal.
			string s2 = (srate / 1000.0).ToString("#.#");
			string r = string.Format("{0}: {1}kHz", s1, s2);
			return r;
		}

		private static string FormatBufferSize(int bfsize, int srate)
		{
			string s1 = TextDefs["BufferSize"];
			// Example: 256 frames at 48000 Hz gives 1000*256/48000 = 5.33, shown as "256(5.3ms)".
			// A zero rate short-circuits to 0 instead of dividing.
			string s2 = (srate == 0 ? 0 : (1000.0 * bfsize / srate)).ToString("#.#");
			string r = string.Format("{0}: {1}({2}ms)", s1, bfsize, s2);
			return r;
		}

		private static string FormatLoad(string name, double load)
		{
			string s2 = load.ToString("##0.0");
			// The number is right-aligned in four characters, so 5 prints as " 5.0%" and 12.5 as
			// "12.5%".
			string r = string.Format("{0}: {1,4}%", name, s2);
			return r;
		}

		private static string BufferLengthToString(int bufLen)
		{
			return bufLen == 0 ? TextDefs["Minimum_Buffer"] : (bufLen.ToString() + "ms");
		}

		public void UpdateAudioTaskLoadDisplay(ulong clkCode)
		{
			// Three 16-bit fields are unpacked: bits 32–47 hold current, 16–31 peak and 0–15
			// total. For example, current 300, peak 450 and total 1000 give 30.0% and 45.0%.
			int current = (int)((clkCode >> 32) & 65535);
			int peak = (int)((clkCode >> 16) & 65535);
			int total = (int)((clkCode >> 0) & 65535);

			double perc1 = ((double)current) * 100 / total;
			double perc2 = ((double)peak) * 100 / total;

			LoadPercentStr.Value = FormatLoad(TextDefs["Load_AudioTask"], perc1);
			PeakPercentStr.Value = FormatLoad(TextDefs["Peak_AudioTask"], perc2);
		}

		public void SetDeviceHub(IAudioOutDeviceHub1ForDeviceSelectorView deviceHub)
		{
			this.deviceHub = deviceHub;
			Notify(nameof(BufferLengthSelectionMaxIndex));
		}

		public void Connect()
		{
			deviceHub.AllDeviceEntriesChanged += DeviceHub_AllDeviceEntriesChanged;
			deviceHub.CurrentDeviceEntryChanged += DeviceHub_CurrentDeviceEntryChanged;
			deviceHub.AudioOutSetupPropertiesChanged += DeviceHub_AudioOutSetupPropertiesChanged;
		}

		public void Disconnect()
		{
			deviceHub.AllDeviceEntriesChanged -= DeviceHub_AllDeviceEntriesChanged;
			deviceHub.CurrentDeviceEntryChanged -= DeviceHub_CurrentDeviceEntryChanged;
			deviceHub.AudioOutSetupPropertiesChanged -= DeviceHub_AudioOutSetupPropertiesChanged;
		}

		private void DeviceHub_AudioOutSetupPropertiesChanged()
		{
			SampleRateStr.Value = FormatSampleRate(deviceHub.SampleRate);
			BufferSizeStr.Value = FormatBufferSize(deviceHub.FrameLength, deviceHub.SampleRate);
		}

		private void DeviceHub_CurrentDeviceEntryChanged()
		{
			var entryName = deviceHub.CurrentDeviceEntryName;
			_setCurrentDevice(entryName, false);
			// IndexOf returns -1 when the hub's current length is not among the choices, which
			// makes BufferLengthSelectionText empty.
			BufferLengthSelectionIndex = Array.IndexOf(deviceHub.AllBufferLengthSelectionSources, deviceHub.BufferLengthMs);
		}

		private void DeviceHub_AllDeviceEntriesChanged()
		{
			var s = deviceHub.AllDeviceEntryNames;
			AllDeviceEntries = s;
			Notify(nameof(AllDeviceEntries));
			// After the list is replaced, the selection is cleared. Passing false lets the null
			// through and keeps it from being written to the hub.
			_setCurrentDevice(null, false);
		}

		public string BufferLengthSelectionText => (deviceHub != null && BufferLengthSelectionIndex >= 0) ? BufferLengthToString(deviceHub.AllBufferLengthSelectionSources[BufferLengthSelectionIndex]) : "";
		public int BufferLengthSelectionMaxIndex => (deviceHub != null) ? deviceHub.AllBufferLengthSelectionSources.Length - 1 : 1;

		private int bufferLengthSelectionIndex = -1;

		public int BufferLengthSelectionIndex
		{
			get => bufferLengthSelectionIndex;
			set
			{
				if (bufferLengthSelectionIndex != value) {
					bufferLengthSelectionIndex = value;
					Notify(nameof(BufferLengthSelectionIndex));
					Notify(nameof(BufferLengthSelectionText));
				}
			}
		}

		public void SyncBufferLengthWithDeviceHub()
		{
			// Requires a hub and an index inside AllBufferLengthSelectionSources. The selected
			// entry becomes the hub's length in milliseconds.
			deviceHub.BufferLengthMs = deviceHub.AllBufferLengthSelectionSources[bufferLengthSelectionIndex];
		}

		public string[] AllDeviceEntries { get; private set; } = null;

		public string CurrentDeviceEntry
		{
			get => currentDeviceEntry;
			set => _setCurrentDevice(value, true);
		}

		private void _setCurrentDevice(string value, bool isSelectionFromList)
		{
			// Setter values skip null and are written to the hub when they change. Values from hub
			// events are only stored and announced, so they are not echoed back.
			if (isSelectionFromList) {
				if (value == null) {
					return;
				}
			}
			if (currentDeviceEntry != value) {
				currentDeviceEntry = value;
				Notify(nameof(CurrentDeviceEntry));

				if (isSelectionFromList) {
					deviceHub.CurrentDeviceEntryName = currentDeviceEntry;
				}
			}
		}
	}
}
