/*
 * Feeds the program selection bar: a display name such as "3: lead" built from the bank manager's
 * current index and program name, commands that open the bank pane in read or write mode or the
 * config pane, and a command that shifts the selected program. The name refreshes only between
 * Connect and Disconnect, when either manager event raises its change notification.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using System.Windows.Input;
    using AppGlobal;
    using Common.ModelBase;
    using Models.ProgramBank;

    internal class ProgramSelectionBarViewModel : CustomBindableBase
    {
        private SynthProgramBankManager progManager;

        public IForegroundPaneManager PaneManager { get; set; }

        /// <summary>
        /// PaneManager is read each time this property is read, so it must be set before a binding
        /// asks for these commands.
        /// </summary>
        public ICommand ShowProgramBankPaneWithReadCommand
            => GetCommand(PaneManager.ShowProgramBankPaneWithRead);

        public ICommand ShowProgramBankPaneWithWriteCommand
            => GetCommand(PaneManager.ShowProgramBankPaneWithWrite);

        public ICommand ShowConfigPaneCommand
            => GetCommand(PaneManager.ShowConfigPane);

        public IAppDialogSupport AppDialog { get; set; }

        public string CurrentProgramDisplayName
        {
            get
            {
                return $"{progManager.CurrentProgramIndex}: {progManager.CurrentProgramModel.Name}";
            }
        }

        public ICommand ShiftProgramSelectionCommand
            => GetCommand((object intDir) => ShiftProgramSelection(intDir));

        private void ShiftProgramSelection(object intDir)
        {
            // The parameter goes through ToString, so the string "-1" and a boxed int -1 give the
            // same direction; text that is not an integer throws FormatException.
            int dir = int.Parse(intDir.ToString());
            progManager.ShiftProgramIndex(dir);
        }

        public ProgramSelectionBarViewModel(SynthProgramBankManager progManager)
        {
            this.progManager = progManager;
        }

        public void Connect()
        {
            progManager.CurrentProgramChanged += UpdateCurrentProgramDisplayName;
            progManager.CurrentProgramNameChanged += UpdateCurrentProgramDisplayName;
        }

        public void Disconnect()
        {
            progManager.CurrentProgramChanged -= UpdateCurrentProgramDisplayName;
            progManager.CurrentProgramNameChanged -= UpdateCurrentProgramDisplayName;
        }

        private void UpdateCurrentProgramDisplayName()
        {
            Notify(nameof(CurrentProgramDisplayName));
        }
    }
}
