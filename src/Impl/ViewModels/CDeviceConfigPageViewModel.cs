/*
 * Backs the device config page with text definitions and the controller model set by the config
 * pane; both device selector properties return null.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using AppGlobal;
    using Common.ModelBase;
    using Models;

    /// <summary>
    /// "DEVICE" config page mvvm logic
    /// </summary>
    internal class CDeviceConfigPageViewModel : CustomBindableBase
    {
        public TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

        public SynthEditorModelRoot ControllerModel { get; set; }

        public AudioOutDeviceSelectionPresenter AudioOutDeviceSelector => null;

        public MidiInDeviceSelectionPresenter MidiInDeviceSelector => null;
    }
}
