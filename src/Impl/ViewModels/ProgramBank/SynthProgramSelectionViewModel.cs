/*
 * View model for the program list of the shown bank. It keeps a fixed array of
 * BankDefs.PageProgramNum slots, each bound to the program at its own index. It also tracks two
 * highlights, one for the current program and one for the save target, and a save target is shown
 * only in write mode. When the pane opens in write mode, the current program becomes the save
 * target, its name is prefilled and program selection is locked. Closing the pane unlocks
 * selection. Connect dereferences PaneManager, so PaneManager must be assigned before Connect is
 * called.
 */
using System;
using System.Windows.Input;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Impl.ViewModels;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;

namespace ArcTraxEditor.Impl.ViewModels.ProgramBank
{
    class SynthProgramSelectionViewModel : CustomBindableBase
    {
        SynthProgramBankManager bankManager;

        public IForegroundPaneManager PaneManager { get; set; }
        /// <summary>
        /// This getter dereferences PaneManager directly, so it fails while PaneManager is null.
        /// </summary>
        public PBoolean IsWriteMode { get => PaneManager.ProgramBankPaneWriteMode; }

        // プログラムスロット配列.
        public SynthProgramSlotEntry[] ProgramSlots { get; }

        // テキスト定義.
        public TextDefinitionModel TextDefs { get { return TextDefinitionModel.Instance; } }

        //--------

        // セーブ名.
        public PString SavingProgramName { get; } = new PString("");

        // セーブネームの最大文字数.
        public int SavingProgramNameMaxLength { get; } = 32;

        // セーブ実行コマンド.
        public ICommand SaveProgramCommand
        {
            get { return GetCommand(SaveProgram, "SaveProgramCommand"); }
        }

        void SaveProgram()
        {
            // After saving, the saved slot is selected as the current program, and then the pane
            // is hidden.
            bankManager.SaveSavingProgram(this.SavingProgramName.Value);
            bankManager.SelectProgram(bankManager.SavingProgramIndex, true);

            PaneManager.HideProgramBankPane();
        }

        //--------

        // プログラム選択コマンド.
        public ICommand SelectProgramCommand
        {
            get { return GetCommand(SelectProgram, "SelectProgramCommand"); }
        }

        public void SelectProgram(object intProgIndex)
        {
            // The parameter's string form is parsed, so text that is not an integer makes
            // int.Parse throw a FormatException.
            var index = int.Parse(intProgIndex.ToString());
            bankManager.SelectProgram(index, false);
        }

        // セーブ対象プログラム選択.
        public void SelectSavingProgram(object intProgIndex)
        {
            var index = int.Parse(intProgIndex.ToString());
            bankManager.SelectSavingProgram(index);
        }

        //--------

        // プログラムリネーム.
        public ICommand RenameProgramCommand
        {
            // These commands bind straight to the manager's methods, so the work is done there and
            // not in this class.
            get { return GetCommand(bankManager.RenameProgramD, "RenameProgramCommand"); }
        }

        // リセット.
        public ICommand ResetProgramCommanad
        {
            get { return GetCommand(bankManager.ResetProgramD, "ResetProgramCommanad"); }
        }

        // カット.
        public ICommand CutProgramCommand
        {
            get { return GetCommand(bankManager.CutProgram, "CutProgramCommand"); }
        }

        // コピー.
        public ICommand CopyProgramCommand
        {
            get { return GetCommand(bankManager.CopyProgram, "CopyProgramCommand"); }
        }

        // ペースト.
        public DelegateCommand PasteProgramCommand { get { return GetCommand(bankManager.PasteProgramD, bankManager.CanPasteProgram, "PasteProgramCommand") as DelegateCommand; } }

        /// <summary>
        /// The event is static on the manager, and its handler re-queries CanPasteProgram so that
        /// the paste command enables or disables as clipboard data appears or disappears.
        /// </summary>
        void SynthProgramBankManager_HasProgramClipboardDataChanged()
        {
            PasteProgramCommand.FireCanExecuteChanged();
        }

        public void SwapCopyProgram()
        {
            bankManager.SwapCopyProgram();
        }

        public void SwapPasteProgram()
        {
            bankManager.SwapPasteProgram();
        }

        //--------

        // プログラムリストを更新する.
        void UpdateProgramList()
        {
            SynthProgramModel[] programModels = bankManager.ShownBankModel.Programs;
            // Each slot takes the program at its own index, so Programs must have at least as many
            // entries as there are slots.
            ProgramSlots.Iter((slot) => slot.SetProgramDataModel(programModels[slot.Index]));
        }

        // 選択されているプログラムのハイライトを更新する.
        void UpdateProgramSelectionHilight()
        {
            // A slot is highlighted only when the shown bank is the bank holding the current
            // program. For example, if the current program is index 5 of bank X and bank Y is
            // shown, no slot is highlighted.
            bool bankCorresponds = (bankManager.CurrentProgramBankPath == bankManager.ShownBankPath);
            int selIndex = bankManager.CurrentProgramIndex;

            ProgramSlots.Iter((slot) => slot.IsCurrent.Value = bankCorresponds & (slot.Index == selIndex));
        }

        // 保存対象プログラムのハイライトを更新する.
        void UpdateSavingTargetHilight()
        {
            // A null PaneManager is treated as not being in write mode, so no save target is
            // shown.
            bool isWriteMode = (PaneManager != null) && IsWriteMode.Value;
            bool bankCorresponds = (bankManager.SavingBankModel.BankPath == bankManager.ShownBankPath);
            int selIndex = bankManager.SavingProgramIndex;

            ProgramSlots.Iter((slot) => slot.IsSaveTarget.Value = (bankCorresponds & (slot.Index == selIndex)) & isWriteMode);
        }

        void BankManager_CurrentProgramChanged()
        {
            UpdateProgramSelectionHilight();
        }

        void BankManager_SavingProgramChanged()
        {
            UpdateSavingTargetHilight();
        }

        void BankManager_ShownBankChanged()
        {
            // A new shown bank changes both the programs and which highlight applies, so the list
            // and both highlights are refreshed.
            UpdateProgramList();
            UpdateProgramSelectionHilight();
            UpdateSavingTargetHilight();
        }

        // パネルの表示状態が変わったとき.
        void ProgramBankPaneVisible_ValueChanged()
        {
            // Both conditions must hold: the pane is now visible and it opened in write mode.
            if (PaneManager.ProgramBankPaneVisible.Value && IsWriteMode.Value) // 保存モードで開いたとき.
            {
                // カレントプログラムを保存対象に指定.
                bankManager.SelectSavingProgram(bankManager.CurrentProgramIndex);

                // プログラム名を初期化.
                var name = bankManager.SavingProgramModel.HasData ? bankManager.SavingProgramModel.Name : "";
                this.SavingProgramName.Value = name;

                // バンクファイルブラウザを操作不能に.
                bankManager.IsProgramSelectionLocked = true;
            }
            else
            {
                // バンクファイルブラウザを操作可能に.
                bankManager.IsProgramSelectionLocked = false;
            }

            // Runs in both branches, because the visibility change can turn the save-target
            // highlight on or off.
            UpdateSavingTargetHilight();
        }

        //--------

        public SynthProgramSelectionViewModel(SynthProgramBankManager bankManager)
        {
            this.bankManager = bankManager;

            // プログラム用のビューモデルを用意.
            this.ProgramSlots = ArrayUtils.InitArray(BankDefs.PageProgramNum, (i) => new SynthProgramSlotEntry(this, i));

            // プログラムリストを更新.
            UpdateProgramList();

            // カレントバンクカレントプログラムを更新.
            UpdateProgramSelectionHilight();
        }

        //--------

        // 結線.
        public void Connect()
        {
            bankManager.CurrentProgramChanged += BankManager_CurrentProgramChanged;
            bankManager.SavingProgramChanged += BankManager_SavingProgramChanged;
            bankManager.ShownBankChanged += BankManager_ShownBankChanged;
            SynthProgramBankManager.HasProgramClipboardDataChanged += SynthProgramBankManager_HasProgramClipboardDataChanged;

            // PaneManager must be set before Connect, because it is dereferenced here without a
            // null check.
            PaneManager.ProgramBankPaneVisible.ValueChanged += ProgramBankPaneVisible_ValueChanged;
        }

        // 結線解除.
        public void Disconnect()
        {
            bankManager.CurrentProgramChanged -= BankManager_CurrentProgramChanged;
            bankManager.SavingProgramChanged -= BankManager_SavingProgramChanged;
            bankManager.ShownBankChanged -= BankManager_ShownBankChanged;
            SynthProgramBankManager.HasProgramClipboardDataChanged -= SynthProgramBankManager_HasProgramClipboardDataChanged;

            PaneManager.ProgramBankPaneVisible.ValueChanged -= ProgramBankPaneVisible_ValueChanged;
        }

    }
}
