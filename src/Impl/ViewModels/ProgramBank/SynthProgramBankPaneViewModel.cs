/*
 * Holds the bank browser and the program list for the program bank pane, building both from the
 * same SynthProgramBankManager so that they react to the same bank and program changes. Connect
 * and Disconnect simply forward to both children, and PanelVisible and ClosePanel work through
 * PaneManager, which must be set before either is used.
 */
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Impl.ViewModels;
using ArcTraxEditor.Common.ModelBase;

namespace ArcTraxEditor.Impl.ViewModels.ProgramBank
{
    class SynthProgramBankPaneViewModel : CustomBindableBase
    {
        public IForegroundPaneManager PaneManager { get; set; }

        //--------

        public PBoolean PanelVisible { get { return this.PaneManager.ProgramBankPaneVisible; } }

        // パネルを閉じる.
        public void ClosePanel()
        {
            PaneManager.HideProgramBankPane();
        }

        //--------

        // バンクのビューモデル.
        public SynthBankSelectionViewModel BankSelectionViewModel { get; }

        public SynthProgramSelectionViewModel ProgramSelectionViewModel { get; }

        //--------

        public SynthProgramBankPaneViewModel(SynthBankDomainModel bankDomainModel)
        {
            // バンクセレクション用のビューモデルを用意.
            this.BankSelectionViewModel = new SynthBankSelectionViewModel(bankDomainModel.BankManager);
            // Both children are given the same manager instance, so a bank chosen in the browser
            // is the one whose programs the program list shows.
            this.ProgramSelectionViewModel = new SynthProgramSelectionViewModel(bankDomainModel.BankManager);
        }

        // 結線.
        public void Connect()
        {
            // The children have no subscriptions until this forwarding call runs.
            this.BankSelectionViewModel.Connect();
            this.ProgramSelectionViewModel.Connect();
        }

        // 結線解除.
        public void Disconnect()
        {
            this.BankSelectionViewModel.Disconnect();
            this.ProgramSelectionViewModel.Disconnect();
        }
    }
}
