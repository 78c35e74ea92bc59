/*
 * View model for the bank browser. It builds one box entry for each box in the BankShelf singleton
 * and marks which bank holds the current program and which bank is shown, using data from the
 * SynthProgramBankManager. Commands resolve a box name or bank path and hand the work to
 * BankShelf, setting this object's AppDialog on the shelf first. The constructor builds the
 * initial state, but events flow in only after Connect. Disconnect must undo those subscriptions.
 * When the shelf restructures, every entry is rebuilt and the user's expanded boxes are carried
 * over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Impl.ViewModels;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;

namespace ArcTraxEditor.Impl.ViewModels.ProgramBank
{
    // バンクファイルブラウザのビューモデル.
    class SynthBankSelectionViewModel : CustomBindableBase
    {
        /// <summary>
        /// Set once in the constructor. It supplies the current-program and shown bank paths that
        /// drive the highlight and expansion state.
        /// </summary>
        SynthProgramBankManager bankManager;

        //--------

        // テキスト定義.
        public TextDefinitionModel TextDefs { get { return TextDefinitionModel.Instance; } }

        //--------

        // バンクのビューモデル配列.
        public BankBoxEntry[] BankBoxEntries { get; private set; }

        /// <summary>
        /// The flattening is computed again on each read, so it always follows the current
        /// BankBoxEntries array, in box order and then book order within each box.
        /// </summary>
        IEnumerable<BankBookEntry> BankBookEntries
        {
            get { return BankBoxEntries.SelectMany((box) => box.BankBookEntries); }
        }

        // ブックエントリを取得する
        BankBookEntry GetBookEntry(string bankPath)
        {
            // Linear search that returns the first book with a matching path, or null if none
            // matches.
            return BankBookEntries.FirstOrDefault((bk) => bk.BankPath == bankPath);
        }

        // ボックスエントリを取得する
        BankBoxEntry GetBoxEntry(string boxName)
        {
            return BankBoxEntries.FirstOrDefault((box) => box.BoxName == boxName);
        }

        // ダイアログのサポートオブジェクト.
        public IAppDialogSupport AppDialog { get; set; }

        // バンクを読みこむコマンド.
        public ICommand SelectBankCommand
        {
            get { return GetCommand(SelectBank, "SelectBankCommand"); }
        }

        // バンク名変更のコマンド.変更をコマンド発効できるようにObjectで受けてる.
        public ICommand RenameBankCommand
        {
            get { return GetCommand(RenameBank, "RenameBankCommand"); }
        }

        // バンク削除のコマンド.変更をコマンド発効できるようにObjectで受けてる.
        public ICommand DeleteBankCommand
        {
            get { return GetCommand(DeleteBank, "DeleteBankCommand"); }
        }

        // 表示されているバンクパス.
        public string ShownBankPath { get { return bankManager.ShownBankPath; } }

        // バンクをロードする.
        public void SelectBank(object strBankPath)
        {
            // The command parameter arrives as an object and only its ToString form is used as the
            // path.
            var bankPath = strBankPath.ToString();
            bankManager.SelectBankWithCheck(bankPath);
        }

        // バンクをリネームする.
        public async void RenameBank(object strBankPath)
        {
            var bankPath = strBankPath.ToString();
            // The entry is looked up again after the await. The dialog may rename or remove the
            // bank, or rebuild the entries, so the old reference could be stale. The
            // null-conditional call then skips the decrement when the path no longer matches any
            // entry.
            GetBookEntry(bankPath).IncMenuCount();
            // BankShelf is a shared instance, so the dialog support is assigned just before each
            // call. That way the shelf opens its dialogs through this view model.
            BankShelf.Instance.AppDialog = AppDialog;
            await BankShelf.Instance.RenameBankD(bankPath);
            GetBookEntry(bankPath)?.DecMenuCount();
        }

        // バンク削除.
        public async void DeleteBank(object strBankPath)
        {
            var bankPath = strBankPath.ToString();
            GetBookEntry(bankPath).IncMenuCount();
            BankShelf.Instance.AppDialog = AppDialog;
            await BankShelf.Instance.DeleteBankD(bankPath);
            GetBookEntry(bankPath)?.DecMenuCount();
        }

        // バンクをボックスに追加.
        public ICommand AddNewBankToBoxCommand
        {
            get { return GetCommand(AddNewBankToBox, "AddNewBankToBoxCommand"); }
        }

        // バンクボックス名変更.
        public ICommand RenameBankBoxCommand
        {
            get { return GetCommand(RenameBankBox, "RenameBankBoxCommand"); }
        }

        // バンクボックス削除.
        public ICommand DeleteBankBoxCommand
        {
            get { return GetCommand(DeleteBankBox, "DeleteBankBoxCommand"); }
        }

        // バンクをボックスに追加する.
        public async void AddNewBankToBox(object strBoxName)
        {
            var boxName = strBoxName.ToString();
            GetBoxEntry(boxName).IncMenuCount();
            BankShelf.Instance.AppDialog = AppDialog;
            bool res = await BankShelf.Instance.AddNewBankD(boxName);
            // The box is expanded only when the shelf reports that a bank was added. Unlike the
            // rename and delete paths, the lookup here has no null check, so the box name must
            // still exist after the dialog.
            if (res) GetBoxEntry(boxName).IsExpanded.Value = true;
            GetBoxEntry(boxName).DecMenuCount();
        }

        // バンクボックス名変更.
        public async void RenameBankBox(object strBoxName)
        {
            var boxName = strBoxName.ToString();
            GetBoxEntry(boxName).IncMenuCount();
            BankShelf.Instance.AppDialog = AppDialog;
            await BankShelf.Instance.RenameBankBoxD(boxName);
            GetBoxEntry(boxName)?.DecMenuCount();
        }

        // バンクボックス削除.
        public async void DeleteBankBox(object strBoxName)
        {
            var boxName = strBoxName.ToString();
            GetBoxEntry(boxName).IncMenuCount();
            BankShelf.Instance.AppDialog = AppDialog;
            await BankShelf.Instance.DeleteBankBoxD(boxName);
            GetBoxEntry(boxName)?.DecMenuCount();
        }

        // バンクボックスを追加するコマンド.
        public ICommand AddNewBankBoxCommand
        {
            get { return GetCommand(AddNewBankBox, "AddNewBankBoxCommand"); }
        }

        // 工場出荷状態のプリセットを復元する.
        public ICommand RecoverFactoryPresetsCommand
        {
            get { return GetCommand(RecoverFactoryPresets, "RecoverFactoryPresetsCommand"); }
        }

        // バンク表示を更新する.
        public ICommand RefreshBanksCommand
        {
            get { return GetCommand(RefreshBanks, "RefreshBanksCommand"); }
        }

        // バンクフォルダを開く.
        public ICommand OpenBanksRootDirectoryCommand
        {
            get { return GetCommand(OpenBanksRootDirectory, "OpenBanksRootDirectoryCommand"); }
        }

        // 工場出荷状態のプリセットを復元するコマンドのビジビリティ.
        public bool RecoverFactoryPresetsCommandVisible
        {
            // This flag is read from the shelf on every get. BankShelf_Restructed raises the
            // change notification so the binding picks up a new value.
            get { return BankShelf.Instance.OfferFactoryPresetsRecovery; }
        }

        async void AddNewBankBox()
        {
            BankShelf.Instance.AppDialog = AppDialog;
            await BankShelf.Instance.AddNewBankBoxD();
        }

        void RecoverFactoryPresets()
        {
            BankShelf.Instance.RecoverFactoryPresets();
        }

        void RefreshBanks()
        {
            // IsRefreshing is static, so every instance and any view bound to it sees the same
            // indicator.
            IsRefreshing.Value = true;
            BankShelf.Instance.Restruct();
            // インジケーターをすぐに消すと、冗長なアニメーションが終わらないうちに消えるのでちょっと遅らせる.
            TimerHelper.ExecuteLater(50, () => { IsRefreshing.Value = false; });
        }

        void OpenBanksRootDirectory()
        {
            BankShelf.Instance.OpenBanksDirectory();
        }

        //--------

        public void UpdateBoxInsertionLine(BankBoxEntry boxEntry, bool upper = false)
        {
            // At most one box shows a line, either the upper or the lower one depending on the
            // upper flag. For example, with upper set to true and box B, only B's upper line is
            // on. Passing null clears the lines on all boxes.
            BankBoxEntries.Iter((box) =>
            {
                box.UpperInsertLineVisible.Value = (box == boxEntry) & upper;
                box.LowerInsertLineVisible.Value = (box == boxEntry) & !upper;
            });
        }

        public void UpdateBankInsertionLine(BankBookEntry bookEntry, bool upper = false)
        {
            // Box-level bank lines are cleared first, so that a book-level line and a box-level
            // line are never shown together.
            BankBoxEntries.Iter((box) => { box.BankInsertLineVisible.Value = false; });
            BankBookEntries.Iter((book) =>
            {
                book.UpperInsertLineVisible.Value = (book == bookEntry) & upper;
                book.LowerInsertLineVisible.Value = (book == bookEntry) & !upper;
            });
        }

        public void UpdateBankInsertionLine(BankBoxEntry boxEntry)
        {
            // This overload does the opposite of the book-level one: only the given box shows its
            // bank line, and all book lines are cleared.
            BankBoxEntries.Iter((box) => { box.BankInsertLineVisible.Value = box == boxEntry; });
            BankBookEntries.Iter((book) => { book.UpperInsertLineVisible.Value = false; book.LowerInsertLineVisible.Value = false; });
        }

        public void ChangeBankBoxOrder(int boxIndex, int boxNewIndex)
        {
            BankShelf.Instance.ChangeBankBoxOrder(boxIndex, boxNewIndex);
        }

        public void MoveBank(BankBookEntry bookEntry, BankBoxEntry dstBox, int dstIndex)
        {
            BankShelf.Instance.AppDialog = AppDialog;
            // The book and box are passed to the shelf by path and name rather than as entries,
            // because the entries are rebuilt whenever the shelf restructures.
            BankShelf.Instance.MoveBankD(bookEntry.BankPath, dstBox.BoxName, dstIndex);
        }

        public void Test()
        {
            // Moves the last box to the front. With three boxes, box 2 becomes box 0.
            var a = BankBoxEntries.Length - 1;
            BankShelf.Instance.ChangeBankBoxOrder(a, 0);
        }

        //--------

        // バンクのカレント／オープン状態を更新.
        void UpdateCurrentAndShownBankState()
        {
            this.BankBookEntries?.Iter((bk) =>
            {
                // Current and open are tested separately, so one book can be both at once.
                bk.IsCurrent.Value = (bk.BankPath == bankManager.CurrentProgramBankPath);
                bk.IsOpen.Value = (bk.BankPath == bankManager.ShownBankPath);
            });

            // A box counts as current when its name matches the box derived from the current
            // program's bank path.
            var currentBoxName = BankFileHelper.GetBoxNameForBank(bankManager.CurrentProgramBankPath);
            this.BankBoxEntries?.Iter((box) =>
            {
                box.IsCurrent.Value = (box.BoxName == currentBoxName);
            });
        }

        // カレントバンクのボックスを展開する.
        void ExpandShownBankBoxSingle()
        {
            var boxName = BankFileHelper.GetBoxNameForBank(bankManager.ShownBankPath);
            this.BankBoxEntries.Iter((box) =>
            {
                // Only the box holding the shown bank stays expanded; every other box is
                // collapsed.
                box.IsExpanded.Value = (box.BoxName == boxName);
            });
        }

        /// <summary>
        /// No code here assigns it, so it is always true.
        /// </summary>
        public bool BankFolderMenuEnabled { get; } = true;

        //--------

        // 更新中フラグ.
        public static PBoolean IsRefreshing { get; } = new PBoolean(false);

        void ConstructEntries()
        {
            // idx is captured by the Select lambda, so boxes get 0, 1, 2 and so on in shelf order.
            // ToArray runs the query exactly once, which keeps those numbers from continuing to
            // grow on a second enumeration.
            int idx = 0;
            this.BankBoxEntries =
                 BankShelf.Instance.BankBoxes.Select((box) => new BankBoxEntry(this, box, idx++)).ToArray();
          
            // BankBoxEntries is an auto-property that raises no notification of its own, so the
            // view is told here that the array was replaced.
            Notify(nameof(BankBoxEntries));
        }

        public SynthBankSelectionViewModel(SynthProgramBankManager bankManager)
        {
            this.bankManager = bankManager;

            // Entries are built here, but no events are subscribed until Connect is called.
            LoadInitialModelState();
        }

        void BankManager_CurrentProgramChanged()
        {
            UpdateCurrentAndShownBankState();
        }

        void BankManager_ShownBankChanged()
        {
            UpdateCurrentAndShownBankState();
        }

        /// <summary>
        /// Loading state only fixes which box is expanded. The current and open flags are updated
        /// by the other two handlers.
        /// </summary>
        void BankManager_StateLoaded()
        {
            ExpandShownBankBoxSingle();
        }

        void BankShelf_Restructed(BankRestructInfo info)
        {
            // ボックスエントリをすべて再構築する.

            string[] expandedBoxNames =
                BankBoxEntries.Where((box) => box.IsExpanded.Value).Select((box) => box.BoxName).
                Select((name) => name == info.BankBoxRenaming ? info.BankBoxRenamed : name).ToArray();

            ConstructEntries();

            // A box is re-expanded only if it was expanded before and still has elements, so a box
            // emptied by the change comes back collapsed.
            BankBoxEntries.Iter((box) => box.IsExpanded.Value = expandedBoxNames.Contains(box.BoxName) & box.HasElements);
            
            // The new entries start with default flags, so the current and open state must be set
            // again.
            UpdateCurrentAndShownBankState();

            Notify(nameof(RecoverFactoryPresetsCommandVisible));
        }

        // モデルの初期状態を読み込み.
        void LoadInitialModelState()
        {
            // The entries must exist before expansion and state updates, because both of those
            // iterate BankBoxEntries.
            ConstructEntries();

            ExpandShownBankBoxSingle();
            UpdateCurrentAndShownBankState();
        }

        //--------

        // 結線.
        public void Connect()
        {
            // BankShelf is a shared instance, so this subscription keeps the view model reachable
            // until Disconnect removes it.
            BankShelf.Instance.Restructed += BankShelf_Restructed;

            bankManager.ShownBankChanged += BankManager_ShownBankChanged;
            bankManager.CurrentProgramChanged += BankManager_CurrentProgramChanged;
            bankManager.StateLoaded += BankManager_StateLoaded;
        }

        // 結線解除.
        public void Disconnect()
        {
            BankShelf.Instance.Restructed -= BankShelf_Restructed;

            bankManager.ShownBankChanged -= BankManager_ShownBankChanged;
            bankManager.CurrentProgramChanged -= BankManager_CurrentProgramChanged;
            bankManager.StateLoaded -= BankManager_StateLoaded;
        }
    }
}
