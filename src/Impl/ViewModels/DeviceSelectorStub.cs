/*
 * Provides a selector with four generated device entry strings, indexes 0 to 3, and starts with
 * the first one current.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using Common.Base;

    internal sealed class DeviceSelectorStub
    {
        public string CurrentDeviceEntry { get; set; }

        public string[] AllDeviceEntries { get; }
            = ArrayUtils.InitArray(4, i => $"Device {i} ypLKqrgZ4u7");

        public DeviceSelectorStub()
        {
            CurrentDeviceEntry = AllDeviceEntries[0];
        }
    }
}
