/*
 * Mirrors a MIDI input device hub's device list and current device as bindable values, and passes
 * a device chosen in the UI back to the hub. SetDeviceHub must come before Connect, and Disconnect
 * removes the same two handlers.
 */
using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Impl.AppGlobal;

namespace ArcTraxEditor.Impl.Models
{
	//*******************************************************

	internal class MidiInDeviceSelectionPresenter : CustomBindableBase
	{
		private IMidiInDeviceHub1ForDeviceSelectorView deviceHub = null;
		private string currentDeviceEntry = null;

		public TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

		public void SetDeviceHub(IMidiInDeviceHub1ForDeviceSelectorView deviceHub)
		{
			this.deviceHub = deviceHub;
		}

		public void Connect()
		{
			deviceHub.AllDeviceEntriesChanged += DeviceHub_AllDeviceEntriesChanged;
			deviceHub.CurrentDeviceEntryChanged += DeviceHub_CurrentDeviceEntryChanged;
		}

		public void Disconnect()
		{
			deviceHub.AllDeviceEntriesChanged -= DeviceHub_AllDeviceEntriesChanged;
			deviceHub.CurrentDeviceEntryChanged -= DeviceHub_CurrentDeviceEntryChanged;
		}

		private void DeviceHub_CurrentDeviceEntryChanged()
		{
			var entryName = deviceHub.CurrentDeviceEntryName;
			// Uses the non-writing path, so the hub's own value is not echoed back to it.
			SetCurrentDeviceEntry(entryName);
		}

		private void DeviceHub_AllDeviceEntriesChanged()
		{
			var s = deviceHub.AllDeviceEntryNames;
			// A new list clears the current selection through the hub-side path, so the null is
			// not sent back.
			SetAllDeviceEntries(s);
		}

		public string[] AllDeviceEntries { get; private set; } = null;

		public string CurrentDeviceEntry
		{
			get => currentDeviceEntry;
			set => _setCurrentDevice(value, true);
		}

		private void _setCurrentDevice(string value, bool isSelectionFromList)
		{
			// A null from the setter is ignored. Only setter-driven changes are written to the
			// hub; hub-driven ones are just stored and announced.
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

		private void SetAllDeviceEntries(string[] allDeviceEntries)
		{
			AllDeviceEntries = allDeviceEntries;
			Notify(nameof(AllDeviceEntries));

			_setCurrentDevice(null, false);
		}

		private void SetCurrentDeviceEntry(string currentDeviceEntry)
		{
			_setCurrentDevice(currentDeviceEntry, false);
		}
	}
}
