/*
 * Backs the parameter editor pane. It builds the parameter host and program selection bar view
 * models from the model root and forwards gauges, voice states and config values. Its commands
 * become calls on the parameter editor model or the pane manager. Connect and Disconnect pass on
 * to both child view models in the same order.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using System.Windows.Input;
    using AppGlobal;
    using Common.ModelBase;
    using Impl.General;
    using Models;
    using Models.ParameterEditor;

    internal class ParameterEditorPaneViewModel : CustomBindableBase
    {
        /// <summary>
        /// Set after construction; the guard visibility and the pane commands dereference it, so it
        /// must be assigned before the view binds them.
        /// </summary>
        public ForegroundPaneManager PaneManager { get; set; }

        public ParameterEditorCoreViewModel ParameterHost { get; }

        public ProgramSelectionBarViewModel ProgramSelectionBarViewModel { get; }

        private readonly ParameterEditorModel model;

        public PBoolean GuardPaneVisible => PaneManager.GuardPaneVisible;

        public bool AudioTaskElapsedClockVisible => true;

        public PString AudioTaskElapsedClockStr { get; } = new PString("");

        public PBoolean[] VoiceAssignStates => model.VoiceAssignStates;

        public PDouble OutputGaugeLevel => model.OutputGaugeLevel;

        public PBoolean IsScreenKeyboardVisible
            => CommonConfigModel.Instance.IsScreenKeyboardVisible;

        public ICommand CloseAllForegroundPanesCommand
            => GetCommand(PaneManager.CloseAllForegroundPanes);

        public ICommand RandomizeParametersCommand => GetCommand(RandomizeParameters);

        public ICommand ResetParametersCommand => GetCommand(ResetParameters);

        private void RandomizeParameters()
        {
            model.ParameterRandomize();
        }

        private void ResetParameters()
        {
            model.LoadDefaultProgramData();
        }

        public ICommand ShowConfigPaneCommand => GetCommand(ShowConfigPane);

        private void ShowConfigPane()
        {
            PaneManager.ShowConfigPane();
        }

        public PInteger EditorPanelWidth => CommonConfigModel.Instance.EditorPanelWidth;

        public ParameterEditorPaneViewModel(SynthEditorModelRoot modelRoot)
        {
            this.model = modelRoot.ParamEditorModel;
            // The host shares the same editor model object that this view model uses for
            // randomize, reset and the gauges.
            ParameterHost = new ParameterEditorCoreViewModel(model);

            // The selection bar works on the bank manager of the bank domain model, not on the
            // parameter editor model.
            ProgramSelectionBarViewModel = new ProgramSelectionBarViewModel(modelRoot.BankDomainModel.BankManager);
        }

        public void Connect()
        {
            ParameterHost.Connect();
            ProgramSelectionBarViewModel.Connect();
        }

        public void Disconnect()
        {
            ParameterHost.Disconnect();
            ProgramSelectionBarViewModel.Disconnect();
        }
    }
}
