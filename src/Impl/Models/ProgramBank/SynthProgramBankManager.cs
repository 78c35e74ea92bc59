/*
 * Keeps track of three selections over the program banks: the current program loaded into the
 * parameter editor with its bank, the bank shown in the list, and the slot a save will write to.
 * Bank changes go through SelectBank, program changes through SelectProgram, and that call also
 * moves the save target. When the bank shelf is restructured, the manager finds its banks again by
 * id so the selections stay valid. Clipboard, swap and rename actions go through DoOperation so
 * the manager's own edits do not reload the editor. GetStateData and SetStateData turn the current
 * program into bytes and back; on restore the helper finds or makes the slot to load.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.General;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    /// <summary>
    /// Finds the bank slot that a restored state should load into.
    /// </summary>
    internal class SynthProgramBankManagerHelper
    {
        /// <summary>
        /// Tries four steps in order, each returning at once. First the program id is looked up in
        /// the bank with the stored bank id, then in every bank on the shelf. Next comes the first
        /// empty slot in the "imports" box, checking its banks by name. Last, a new "imports" bank
        /// is made with the lowest unused name. Only the last two steps set isTargetNewSlot. For
        /// example, if imports has full banks bank00 and bank01, the result is bank02 at index 0.
        /// </summary>
        public static void ResolveProgramStateTargetSlot(
            string stateBankId,
            string stateProgId,
            out string targetBankPath,
            out int targetProgIndex,
            out bool isTargetNewSlot)
        {
            // The out values get defaults first, as C# requires before any return.
            targetBankPath = null;
            targetProgIndex = 0;
            isTargetNewSlot = false;

            var curBank = BankShelf.Instance.GetBankBookById(stateBankId);

            if (curBank != null)
            {
                var index = curBank.FindProgramIndexById(stateProgId);
                if (index != -1)
                {
                    targetBankPath = curBank.BankPath;
                    targetProgIndex = index;
                    return;
                }
            }

            // If the same id is in more than one bank, the first bank in BankBooks order wins.
            foreach (var bankBook in BankShelf.Instance.BankBooks)
            {
                var index = bankBook.FindProgramIndexById(stateProgId);
                if (index != -1)
                {
                    targetBankPath = bankBook.BankPath;
                    targetProgIndex = index;
                    return;
                }
            }

            var importBox = BankShelf.Instance.BankBoxes.FirstOrDefault(b => b.BoxName == "imports");

            if (importBox == null)
            {
                // The shelf is rebuilt after adding the box so that BankBoxes lists it before the
                // lookup runs again.
                BankShelf.Instance.AddNewBankBoxCore("imports");
                BankShelf.Instance.Restruct();
                importBox = BankShelf.Instance.BankBoxes.FirstOrDefault(b => b.BoxName == "imports");
            }

            Utils.Confirm(importBox != null);

            if (importBox.BankBooks.Count() > 0)
            {
                // Sorting by name fills the lowest-named bank that has room before any later one.
                foreach (var bankBook in importBox.BankBooks.OrderBy(b => b.Name))
                {
                    var emptyIndex = bankBook.FindEmptyProgramIndex();
                    if (emptyIndex != -1)
                    {
                        targetBankPath = bankBook.BankPath;
                        targetProgIndex = emptyIndex;
                        isTargetNewSlot = true;
                        return;
                    }
                }
            }

            var usedBankNames = importBox.BankBooks.Select(bk => bk.Name);

            var newBankIndex = 0;

            string bankName;

            while (true)
            {
                // The "00" format pads to two digits, so 0 gives "bank00" and 7 gives "bank07";
                // from 100 on the name simply grows to "bank100".
                bankName = "bank" + newBankIndex.ToString("00");
                if (!usedBankNames.Contains(bankName))
                    break;
                ++newBankIndex;
            }

            var newBankPath = BankFileHelper.MakeBankPath("imports", bankName);

            // Slot 0 of the new bank is returned as a new slot, so SetStateData writes the state
            // data into it.
            BankShelf.Instance.AddNewBankCore(newBankPath);
            BankShelf.Instance.Restruct();

            targetBankPath = newBankPath;
            targetProgIndex = 0;
            isTargetNewSlot = true;
        }
    }

    /// <summary>
    /// Links the bank shelf, the cached bank models and the parameter editor for one editor
    /// instance.
    /// </summary>
    internal class SynthProgramBankManager
    {
        /// <summary>
        /// The bank that the loaded program belongs to. It can differ from ShownBankModel when the
        /// user browses another bank without picking a program.
        /// </summary>
        public SynthBankModel CurrentBankModel { get; private set; }

        public string CurrentProgramBankPath => CurrentBankModel.BankPath;

        public event Action ShownBankChanged;

        public SynthBankModel ShownBankModel { get; private set; }

        public string ShownBankPath => ShownBankModel.BankPath;

        public SynthProgramModel CurrentProgramModel { get; private set; }

        public event Action CurrentProgramChanged;

        public event Action SavingProgramChanged;

        public SynthProgramModel SavingProgramModel { get; private set; }

        public SynthBankModel SavingBankModel { get; private set; }

        /// <summary>
        /// While true, SelectProgram ignores calls unless forceLoad is passed.
        /// </summary>
        public bool IsProgramSelectionLocked { get; set; }

        private ParameterEditorModel parameterHost;

        public static event Action HasProgramClipboardDataChanged;

        /// <summary>
        /// Static, so the flag and its event are shared by every manager instance. The setter
        /// raises the event only when the value really changes.
        /// </summary>
        static bool hasProgramClipboardData;

        public static bool HasProgramClipboardData
        {
            get => hasProgramClipboardData;
            set
            {
                if (hasProgramClipboardData != value)
                {
                    hasProgramClipboardData = value;
                    HasProgramClipboardDataChanged?.Invoke();
                }
            }
        }

        public IAppDialogSupport AppDialog { get; set; }

        public event Action CurrentProgramNameChanged;

        public event Action StateLoaded;

        /// <summary>
        /// Stays -1 until the first SelectProgram call.
        /// </summary>
        public int CurrentProgramIndex { get; private set; } = -1;

        public int SavingProgramIndex { get; private set; } = -1;

        /// <summary>
        /// A static clipboard, so a program copied in one manager can be pasted in another.
        /// </summary>
        static SynthProgramModel clipboardProgram = new SynthProgramModel();

        /// <summary>
        /// Holds a reference, not a copy; SwapPasteProgram clears it after use.
        /// </summary>
        static SynthProgramModel swapSourceProgramModel;

        /// <summary>
        /// Kept so that DataChanged can tell when the current program has moved to another index in
        /// its bank.
        /// </summary>
        string currentProgramId;

        /// <summary>
        /// True while DoOperation runs, so DataChanged does not reload the editor with data that
        /// just came from it.
        /// </summary>
        bool operationByThis = false;

        public SynthProgramBankManager(ParameterEditorModel parameterHost)
        {
            this.parameterHost = parameterHost;
        }

        /// <summary>
        /// Connect and Disconnect must be called in pairs, or the shelf keeps sending restructure
        /// events to this handler.
        /// </summary>
        public void Connect()
        {
            BankShelf.Instance.Restructed += BankShelf_Restructed;
        }

        public void Disconnect()
        {
            BankShelf.Instance.Restructed -= BankShelf_Restructed;
        }

        /// <summary>
        /// Bank paths can change during a restructure, so both banks are found again by id. If the
        /// current bank is gone, selection falls back to slot 0 of the fallback bank. A missing
        /// shown bank follows the current bank. SelectBankAndProgram runs first, and this also sets
        /// the shown bank to the current one, so SelectBank is called afterwards to bring back the
        /// bank that was being shown.
        /// </summary>
        void BankShelf_Restructed(BankRestructInfo info)
        {
            var currentBankPath = BankShelf.Instance.GetBankPathForBankId(this.CurrentBankModel.BankId);
            var showingBankPath = BankShelf.Instance.GetBankPathForBankId(this.ShownBankModel.BankId);

            var currentProgIndex = CurrentProgramIndex;

            if (currentBankPath == null)
            {
                currentBankPath = BankShelf.Instance.FallbackBankPath;
                currentProgIndex = 0;
            }

            if (showingBankPath == null)
            {
                if (currentBankPath != null)
                    showingBankPath = currentBankPath;
                else
                    showingBankPath = BankShelf.Instance.FallbackBankPath;
            }

            SelectBankAndProgram(currentBankPath, currentProgIndex);
            SelectBank(showingBankPath);
        }

        /// <summary>
        /// Reopens the last used bank and program from the shared settings, or slot 0 of the
        /// fallback bank if that bank no longer exists.
        /// </summary>
        public void LoadInitialBankAndProgram()
        {
            var initialBankPath = BankSharedModel.Instance.InitialBankPath;
            var initialProgramIndex = BankSharedModel.Instance.InitialProgramIndex;

            var exist = BankShelf.Instance.CheckBankExistsByBankPath(initialBankPath);

            if (initialBankPath != null && exist)
            {
                SelectBankAndProgram(initialBankPath, initialProgramIndex);
            }
            else
            {
                SelectBankAndProgram(BankShelf.Instance.FallbackBankPath, 0);
            }
        }

        /// <summary>
        /// Does nothing when the path is already shown. If loading fails it shows an error,
        /// rebuilds the shelf, and keeps the old shown bank. Otherwise it saves the old shown bank
        /// if it changed before switching.
        /// </summary>
        public void SelectBank(string bankPath)
        {
            if (ShownBankModel == null || ShownBankModel.BankPath != bankPath)
            {
                var newBankModel = BankDataModelCash.Instance.GetBankModel(bankPath);

                if (newBankModel == null)
                {
                    var fpath = BankFileHelper.GetFilePathForBank(bankPath);
                    AppDialogs.ShowDialog($"failed to load bank data from file: {fpath}");

                    BankShelf.Instance.Restruct();
                    return;
                }

                ShownBankModel?.SaveIfModified();

                ShownBankModel = newBankModel;
                ShownBankChanged?.Invoke();
            }
        }

        public void SelectBankWithCheck(string bankPath)
        {
            if (!BankShelf.Instance.CheckBankFileExists(bankPath))
                return;

            SelectBank(bankPath);
        }

        /// <summary>
        /// Always takes the program from ShownBankModel. It reloads when the index changes or when
        /// the shown bank is not the current one, so clicking the same index in another bank still
        /// loads it. The change handler moves from the old program model to the new one. The choice
        /// is stored as the next start-up selection, and the save target is moved to the same slot.
        /// </summary>
        public void SelectProgram(int progIndex, bool forceLoad = false)
        {
            if (!forceLoad && IsProgramSelectionLocked)
                return;

            if (CurrentProgramIndex != progIndex || CurrentBankModel != ShownBankModel)
            {
                CurrentProgramIndex = progIndex;

                if (CurrentProgramModel != null)
                {
                    CurrentProgramModel.DataChanged -=
                        CurrentProgramModel_DataChanged;
                }

                CurrentBankModel = ShownBankModel;
                CurrentProgramModel = CurrentBankModel.Programs[progIndex];
                currentProgramId = CurrentProgramModel.Id;

                CurrentProgramModel.DataChanged +=
                    CurrentProgramModel_DataChanged;

                parameterHost.ImportPackedData(CurrentBankModel.Programs[progIndex].Data);

                BankSharedModel.Instance.InitialBankPath = CurrentBankModel.BankPath;
                BankSharedModel.Instance.InitialProgramIndex = progIndex;

                CurrentProgramChanged?.Invoke();

                SelectSavingProgram(progIndex);
            }
        }

        /// <summary>
        /// Sets the save target in the shown bank without changing the loaded program.
        /// </summary>
        public void SelectSavingProgram(int progIndex)
        {
            SavingProgramModel = ShownBankModel.Programs[progIndex];
            SavingProgramIndex = progIndex;
            SavingBankModel = ShownBankModel;
            SavingProgramChanged?.Invoke();
        }

        public void SelectBankAndProgram(string bankPath, int progIndex)
        {
            SelectBank(bankPath);
            SelectProgram(progIndex);
        }

        /// <summary>
        /// Moves through the page and wraps at both ends. For example, if PageProgramNum were 8,
        /// index 0 with dir -1 gives (0 - 1 + 8) % 8 = 7, and index 7 with dir 1 gives 0. If a
        /// different bank is shown, the current bank is shown again first so the step stays inside
        /// it.
        /// </summary>
        public void ShiftProgramIndex(int dir)
        {
            if (!BankShelf.Instance.CheckBankFileExists(ShownBankModel.BankPath))
                return;

            if (ShownBankModel != CurrentBankModel)
            {
                SelectBank(CurrentBankModel.BankPath);
            }

            var num = BankDefs.PageProgramNum;
            SelectProgram((CurrentProgramIndex + dir + num) % num);
        }

        /// <summary>
        /// The name event is always raised. For changes made outside this manager, there are two
        /// cases. If the current program's id is now at another index, that index is selected again
        /// while the shown bank is kept. Otherwise the editor reloads the program's new data.
        /// </summary>
        private void CurrentProgramModel_DataChanged()
        {
            CurrentProgramNameChanged?.Invoke();

            if (!operationByThis)
            {
                int index = CurrentBankModel.FindProgramIndexById(currentProgramId);
                if (index != -1 && index != CurrentProgramIndex)
                {
                    var shownBankPath = ShownBankPath;
                    SelectBankAndProgram(CurrentBankModel.BankPath, index);
                    SelectBank(shownBankPath);
                    return;
                }

                parameterHost.ImportPackedData(CurrentProgramModel.Data);
            }
        }

        /// <summary>
        /// Sets operationByThis around the action so that DataChanged events raised inside it skip
        /// the reload.
        /// </summary>
        void DoOperation(Action action)
        {
            operationByThis = true;
            action.Invoke();
            operationByThis = false;
        }

        /// <summary>
        /// Writes the editor's current parameters into the save target slot, which may be in a bank
        /// other than the current one.
        /// </summary>
        public void SaveSavingProgram(string savingName)
        {
            Utils.Confirm(SavingProgramModel != null);

            var data = parameterHost.ExportPackedData();

            DoOperation(() =>
                SavingProgramModel.SetNewData(data, savingName));
        }

        public void SaveProgram()
        {
            var data = parameterHost.ExportPackedData();

            DoOperation(() =>
                CurrentProgramModel.SetNewData(data, null));
        }

        public void SaveProgramWithNewName(string name)
        {
            var data = parameterHost.ExportPackedData();

            DoOperation(() =>
                CurrentProgramModel.SetNewData(data, name));
        }

        /// <summary>
        /// The reload happens outside DoOperation, because inside it DataChanged skips the import
        /// and the editor would keep the old values.
        /// </summary>
        public void ResetProgram()
        {
            DoOperation(() =>
                CurrentProgramModel.Clear());

            parameterHost.ImportPackedData(CurrentProgramModel.Data);
        }

        public void RenameProgram(string newName)
        {
            DoOperation(() =>
                CurrentProgramModel.Rename(newName));
        }

        /// <summary>
        /// The data comes from the editor, so unsaved edits are copied too. A new id is made so the
        /// pasted program does not share an identity with the source.
        /// </summary>
        public void CopyProgram()
        {
            var data = parameterHost.ExportPackedData();
            var name = CurrentProgramModel.Name;
            var id = GuidHelper.CreateNewGuidString();
            var version = CurrentProgramModel.Version;

            clipboardProgram.SetData(data, name, id, version);

            HasProgramClipboardData = true;
        }

        /// <summary>
        /// Unlike a copy, the original id is kept, so the pasted program takes the cut program's
        /// identity. The slot is then reset.
        /// </summary>
        public void CutProgram()
        {
            var data = parameterHost.ExportPackedData();
            var name = CurrentProgramModel.Name;
            var id = CurrentProgramModel.Id;
            var version = CurrentProgramModel.Version;

            clipboardProgram.SetData(data, name, id, version);

            DoOperation(() =>
                ResetProgram());

            HasProgramClipboardData = true;
        }

        /// <summary>
        /// The editor is loaded straight from the clipboard, because the DataChanged reload is
        /// turned off during the copy.
        /// </summary>
        public void PasteProgram()
        {
            if (clipboardProgram.HasData)
            {
                DoOperation(() =>
                    CurrentProgramModel.CopyFrom(clipboardProgram));

                parameterHost.ImportPackedData(clipboardProgram.Data);
            }
        }

        public bool CanPasteProgram()
        {
            return HasProgramClipboardData;
        }

        /// <summary>
        /// Only stores the current program model; SwapPasteProgram swaps data between it and
        /// whatever program is current then.
        /// </summary>
        public void SwapCopyProgram()
        {
            swapSourceProgramModel = CurrentProgramModel;
        }

        public void SwapPasteProgram()
        {
            Utils.Confirm(swapSourceProgramModel != null);

            DoOperation(() =>
                CurrentProgramModel.SwapData(swapSourceProgramModel));

            parameterHost.ImportPackedData(CurrentProgramModel.Data);

            swapSourceProgramModel = null;
        }

        TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

        /// <summary>
        /// The default name appears as an empty box. A null answer means the dialog was cancelled,
        /// and an empty answer is rejected with a message.
        /// </summary>
        public async void SaveProgramWithNameD(bool renameOnly = false)
        {
            var currentName = CurrentProgramModel.Name;

            if (currentName == SynthProgramDataModelHelper.DefaultProgramName)
                currentName = "";

            var name = await AppDialog.GetInputText(TextDefs.Texts["ProgramNameInputHeader"], currentName);

            if (name == null)
                return;

            if (name == "")
            {
                AppDialog.ShowMessage(TextDefs.Texts["BlankProgramNameNotification"]);
                return;
            }

            if (renameOnly)
                RenameProgram(name);
            else
                SaveProgramWithNewName(name);
        }

        /// <summary>
        /// A program that still has the default name is treated as unsaved, so a name is asked for.
        /// A named program is overwritten, after a confirmation if checkOverwrite is set.
        /// </summary>
        public async void OverwriteProgramD(bool checkOverwrite)
        {
            var currentName = CurrentProgramModel.Name;

            if (currentName == SynthProgramDataModelHelper.DefaultProgramName)
            {
                var name = await AppDialog.GetInputText(TextDefs.Texts["ProgramNameInputHeader"], "");

                if (name == null)
                    return;

                if (name == "")
                {
                    AppDialog.ShowMessage(TextDefs.Texts["BlankProgramNameNotification"]);
                    return;
                }

                SaveProgramWithNewName(name);
            }
            else
            {
                if (checkOverwrite)
                {
                    var ok = await AppDialog.AskUserOkCancel(TextDefs.Texts["OverwriteConfirmation"]);
                    if (!ok)
                        return;
                }

                SaveProgram();
            }
        }

        /// <summary>
        /// Asks for confirmation only if the slot holds data.
        /// </summary>
        public async void ResetProgramD()
        {
            if (CurrentProgramModel.HasData)
            {
                var yes = await AppDialog.AskUserOkCancel(TextDefs.Texts["ProgramResetConfirmation"]);
                if (!yes)
                    return;
            }

            ResetProgram();
        }

        public void RenameProgramD()
        {
            SaveProgramWithNameD(renameOnly: true);
        }

        /// <summary>
        /// Asks for confirmation only when the target slot has a name other than the default.
        /// </summary>
        public async void PasteProgramD()
        {
            if (clipboardProgram.HasData)
            {
                if (CurrentProgramModel.Name != SynthProgramDataModelHelper.DefaultProgramName)
                {
                    var ok = await AppDialog.AskUserOkCancel(TextDefs.Texts["OverwriteConfirmation"]);
                    if (!ok)
                        return;
                }

                PasteProgram();
            }
        }

        /// <summary>
        /// Written first in every state blob; SetStateData rejects any data that does not start
        /// with it.
        /// </summary>
        const int StateHeaderCode = 432168;

        /// <summary>
        /// The name is stored as 32 UTF-16 chars, which is 64 bytes.
        /// </summary>
        const int ProgNameFixedLen = 32;
        const int ProgNameFixedNBytes = ProgNameFixedLen * 2;

        /// <summary>
        /// The layout is: the header int, then the bank id chars, the program id chars, the 64-byte
        /// name, the data length as an int, and then the packed data. SetStateData reads each id as
        /// exactly ProgNameFixedLen chars, so ids must have that length or the later fields will be
        /// misread.
        /// </summary>
        public byte[] GetStateData()
        {
            var bankId = CurrentBankModel.BankId;
            var progId = CurrentProgramModel.Id;
            var progName = CurrentProgramModel.Name;

            // PadRight followed by taking 32 chars gives a fixed length: short names are padded
            // with spaces and names over 32 chars are cut off.
            var progNameBytes =
                Encoding.Unicode.GetBytes(
                    progName.PadRight(ProgNameFixedLen, ' ').ToCharArray(),
                    0, ProgNameFixedLen);

            var ms = new MemoryStream();

            using (var writer = new BinaryWriter(ms))
            {
                writer.Write(StateHeaderCode);
                writer.Write(bankId.ToCharArray());
                writer.Write(progId.ToCharArray());
                writer.Write(progNameBytes);

                var progData = parameterHost.ExportPackedData(true);
                writer.Write(progData.Length);
                writer.Write(progData);
            }

            // MemoryStream.ToArray still works after the writer has closed the stream.
            return ms.ToArray();
        }

        /// <summary>
        /// Returns false only when the header does not match; the rest of the data is read without
        /// further checks.
        /// </summary>
        public bool SetStateData(byte[] bytes)
        {
            string bankId, progId;
            byte[] progData, progNameBytes;

            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                if (reader.ReadInt32() != StateHeaderCode)
                {
                    Utils.Trace("incompatibe state data!");
                    return false;
                }

                bankId = new string(reader.ReadChars(ProgNameFixedLen));
                progId = new string(reader.ReadChars(ProgNameFixedLen));
                progNameBytes = reader.ReadBytes(ProgNameFixedNBytes);

                var progDataLen = reader.ReadInt32();
                progData = reader.ReadBytes(progDataLen);
            }

            // Trimming removes the padding, and any spaces the name itself had at either end.
            var progName =
                Encoding.Unicode.GetString(progNameBytes, 0, ProgNameFixedNBytes)
                    .Trim(new[] { ' ' });

            string targetBankPath;
            int targetProgIndex;
            bool isTargetNewSlot;

            SynthProgramBankManagerHelper.ResolveProgramStateTargetSlot(
                bankId, progId, out targetBankPath, out targetProgIndex, out isTargetNewSlot);

            SelectBank(targetBankPath);
            // forceLoad makes the restore work even while program selection is locked.
            SelectProgram(targetProgIndex, true);

            // The state data is written into a bank only for a new slot. An existing program found
            // by id stays unchanged in its bank, but the editor still gets the restored parameters
            // below.
            if (isTargetNewSlot)
            {
                CurrentProgramModel.SetData(progData, progName, progId, null);
                CurrentBankModel.SaveIfModified();
                BankShelf.Instance.ReloadBankBook(targetBankPath);
            }

            parameterHost.ImportPackedData(progData, true);

            StateLoaded?.Invoke();

            return true;
        }
    }
}
