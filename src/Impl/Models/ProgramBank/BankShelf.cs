/*
 * Keeps an in-memory catalogue of bank boxes (each a subfolder of the banks root directory) and
 * the bank books inside them (the .xml files each folder holds). Restruct is the central step. It
 * saves pending edits and records the current order under the previously loaded root. It then
 * rescans the disk, repairs duplicate bank ids, creates a user bank or factory presets when
 * needed, reapplies saved ordering and notifies listeners. Every add, delete, rename or move
 * changes the disk or the in-memory order first and then calls Restruct. The methods ending in D
 * wrap those operations with user prompts and validation messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.General;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    class BankShelf
    {
        /// <summary>
        /// Folder name of the box that holds the factory preset banks; preset detection and
        /// recovery look only inside it.
        /// </summary>
        private const string PresetBoxName = "factory presets";

        /// <summary>
        /// Single shared instance; the constructor is private, so this is the only way to obtain a
        /// shelf.
        /// </summary>
        public static BankShelf Instance { get; } = new BankShelf();

        /// <summary>
        /// Replaced with a freshly built list on every completed scan in Restruct, so references
        /// held by callers go stale after any restructure.
        /// </summary>
        public List<BankBox> BankBoxes { get; private set; }
        /// <summary>
        /// Flattens every box's books in box order; it is re-evaluated on each enumeration, so it
        /// always reflects the current BankBoxes.
        /// </summary>
        public IEnumerable<BankBook> BankBooks { get { return BankBoxes.SelectMany(box => box.BankBooks); } }

        /// <summary>
        /// Raised at the end of each completed Restruct, after BankDataModel has been notified.
        /// </summary>
        public event Action<BankRestructInfo> Restructed;

        /// <summary>
        /// Optional; when null, saving modified banks and the restructure notification to the model
        /// are skipped.
        /// </summary>
        public IBankDataModelCash BankDataModel { get; set; }

        /// <summary>
        /// One shared object handed to listeners on every restructure; RenameBankBox fills its
        /// rename fields only for the duration of its own Restruct call.
        /// </summary>
        BankRestructInfo restructInfo = new BankRestructInfo();

        /// <summary>
        /// Root directory of the last completed scan; null until the first Restruct finishes. Its
        /// order is stored under this key before a new scan, so switching roots keeps each root's
        /// ordering.
        /// </summary>
        string loadedBanksDir;

        /// <summary>
        /// Bank names of the factory presets, stored as &lt;name&gt;.xml inside the preset box.
        /// </summary>
        string[] PresetBankNames = { "preset0", "preset1" };

        BankShelf()
        {
        }

        /// <summary>
        /// BankShelfSummary must be initialized before Restruct, because Restruct's LoadOrders
        /// reads the summary's dictionary, which stays null until Initialize runs.
        /// </summary>
        public void Initialize()
        {
            BankShelfSummary.Instance.Initialize();
            if (EnvironmentInfo.IsFirstTimeLaunch)
            {
                factoryPresetsRecoverReq = true;
            }
            Restruct();
        }

        /// <summary>
        /// Captures the current box and bank order under the loaded root before writing, so
        /// ordering changed since the last restructure is also persisted.
        /// </summary>
        public void SaveConfig()
        {
            BankShelfSummary.Instance.StoreOrders(loadedBanksDir, BankBoxes);
            BankShelfSummary.Instance.SaveConfig();
        }

        void SaveModifiedBanks()
        {
            BankDataModel?.SaveModifiedBanks();
        }

        /// <summary>
        /// The data model is notified before external subscribers, so handlers of Restructed see a
        /// model that has already reacted.
        /// </summary>
        void RaiseRestructed()
        {
            BankDataModel?.OnBankShelfRestructed(restructInfo);
            Restructed?.Invoke(restructInfo);
        }

        /// <summary>
        /// Saves edits and snapshots the current order before rescanning, so both survive the
        /// rebuild of BankBoxes.
        /// </summary>
        public void Restruct()
        {
            SaveModifiedBanks();
            if (loadedBanksDir != null)
            {
                BankShelfSummary.Instance.StoreOrders(loadedBanksDir, BankBoxes);
            }
            string banksDir = BankSharedModel.Instance.BanksRootDirectory;
            {
                string defaultBanksDir = StorageDefs.DefaultBanksRootDirectory;
                // A custom root that no longer exists is reset to the default, and this call then
                // returns without scanning or raising Restructed. The default root itself is
                // created below if missing.
                if (banksDir != defaultBanksDir
                    && !System.IO.Directory.Exists(banksDir))
                {
                    banksDir = defaultBanksDir;
                    BankSharedModel.Instance.BanksRootDirectory = defaultBanksDir;
                    return;
                }
            }
            if (!System.IO.Directory.Exists(banksDir))
            {
                DiskHelper.CreateDirectory(banksDir, false);
            }
            var boxDirs = DiskHelper.TryGetDirectories(banksDir);
            // One box per subdirectory and one book per .xml file; books whose Loaded flag is
            // false are dropped. The EndsWith filter keeps only names ending exactly in .xml.
            BankBoxes =
                (from dir in boxDirs
                 let boxName = Path.GetFileName(dir)
                 let books =
                    from fname in DiskHelper.TryGetFiles(dir, "*.xml").Where(a => a.EndsWith(".xml")).ToArray()
                    let bkName = Path.GetFileNameWithoutExtension(fname)
                    select new BankBook(BankFileHelper.MakeBankPath(boxName, bkName)) into book
                    where book.Loaded
                    select book
                 select new BankBox(boxName, books)).ToList();

            // Makes bank ids unique across the shelf. In each group sharing an id, one book keeps
            // it and every other book gets new ids via RewriteIds. For example, if preset0 and a
            // copy of it in the user box share an id, the preset keeps it.
            BankBooks.GroupBy(bank => bank.BankId).Iter(group =>
            {
                if(group.Count() >= 2)
                {
                    var presetBankPaths = PresetBankNames.Select(name => BankFileHelper.MakeBankPath(PresetBoxName, name));
                    var original = group.FirstOrDefault(bk => presetBankPaths.Contains(bk.BankPath));
                    // With no preset in the group, the oldest book by GetTimeStamp keeps the id.
                    if(original == null)
                        original = group.OrderBy(bank => bank.GetTimeStamp()).First();
                    group.Where(bk => bk != original).Iter(bk =>
                    {
                        bk.RewriteIds();
                    });
                }
            });

            // Set when this call writes a new bank file to disk; the scan above does not yet
            // contain it, so a second pass is needed.
            bool createNewBanksReq = false;
            // if user bank box is empty, new bank is created
            if (BankBooks.Count() == 0)
            {
                // An empty shelf gets a "user" box holding a new bank named bank0, which
                // guarantees at least one bank after the rescan (FallbackBankPath relies on this).
                string userBankBoxPath = Path.Combine(banksDir, "user");
                DiskUtils.EnsureDirectoryExists(userBankBoxPath);
                SynthBankModel bank = new SynthBankModel("user.bank0", true);
                bank.SaveToFile();
                createNewBanksReq = true;
            }
            // Recover factory presets
            if (factoryPresetsRecoverReq)
            {
                // Presets are restored only under the default banks root; under a custom root the
                // request is simply cleared.
                if (BankFileHelper.IsDefaultBankRoot)
                {
                    string presetBoxDir = Path.Combine(banksDir, PresetBoxName);
                    foreach (var bankName in PresetBankNames)
                    {
                        var filePath = Path.Combine(presetBoxDir, bankName + ".xml");
                        if (!File.Exists(filePath))
                        {
                            //resource文字列での作業
                            string resString = Properties.Resources.ResourceManager.GetString(bankName);
                            string bankId = SynthBankModel.ReadBankIdFromXmlDataString(resString);
                            // A missing preset file is not rewritten when a bank with the same id
                            // already exists elsewhere, such as a preset moved into another box,
                            // which avoids a duplicate id.
                            if (GetBankBookById(bankId) == null)
                            {
                                DiskUtils.EnsureDirectoryExists(presetBoxDir);
                                System.IO.File.WriteAllText(filePath, resString);

                                createNewBanksReq = true;
                            }
                        }
                    }
                }
                // Cleared before the recursive Restruct below, so recovery runs at most once per
                // request.
                factoryPresetsRecoverReq = false;
            }

            // Offer recovery if some presets are missing.
            {
                string presetBoxDir = Path.Combine(banksDir, PresetBoxName);
                bool allPresetsExists = PresetBankNames.All(bankName => File.Exists(Path.Combine(presetBoxDir, bankName + ".xml")));
                // Recomputed on every scan: true whenever at least one preset file is absent from
                // the preset box, whatever the root.
                OfferFactoryPresetsRecovery = !allPresetsExists;
            }

            // Sorts the freshly built boxes and books into the order saved for this root.
            BankShelfSummary.Instance.LoadOrders(banksDir, BankBoxes);

            if (createNewBanksReq)
            {
                // Rescans so the banks just written appear. The second pass finds them on disk and
                // does not set the flag again, so the recursion stops there.
                Restruct();
                return;
            }
            // Set only on a completed pass, so the next Restruct stores order under the root that
            // was actually loaded.
            loadedBanksDir = banksDir;
            RaiseRestructed();
        }

        public void ReloadBankBook(string bankPath)
        {
            BankBook book = GetBankBookByBankPath(bankPath);
            Utils.Confirm(book != null);
            book.LoadSummary();
        }

        public bool CheckBankExistsByBankPath(string bankPath)
        {
            // Compares the box-qualified bank path, so the same bank name in two different boxes
            // counts as two separate banks.
            return BankBooks.Any(bank => bank.BankPath == bankPath);
        }

        public bool CheckBankExistsByBankId(string bankId)
        {
            return BankBooks.Any(bank => bank.BankId == bankId);
        }

        public string GetBankPathForBankId(string bankId)
        {
            // Returns null when no loaded bank has this id.
            var book = BankBooks.FirstOrDefault(bk => bk.BankId == bankId);
            if (book == null)
                return null;
            return book.BankPath;
        }

        public BankBook GetBankBookById(string bankId)
        {
            return BankBooks.FirstOrDefault(bank => bank.BankId == bankId);
        }

        private BankBox GetBankBoxByBoxName(string boxName)
        {
            return BankBoxes.FirstOrDefault(box => box.BoxName == boxName);
        }

        /// <summary>
        /// Resolves the box from the box part of the bank path; returns null if that box is not
        /// loaded.
        /// </summary>
        private BankBox GetBankBoxOfBank(string bankpath)
        {
            string boxName = BankFileHelper.GetBoxNameForBank(bankpath);
            return GetBankBoxByBoxName(boxName);
        }

        private BankBook GetBankBookByBankPath(string bankPath)
        {
            var banks =
                from box in BankBoxes
                from book in box.BankBooks
                where book.BankPath == bankPath
                select book;
            return banks.FirstOrDefault();
        }

        /// <summary>
        /// First() throws when the shelf is empty; Restruct creates a user bank when it finds none,
        /// so after a completed scan at least one bank exists.
        /// </summary>
        public string FallbackBankPath { get { return BankBooks.First().BankPath; } }

        /// <summary>
        /// On a missing file, tells the user and rescans so the view matches the disk, then reports
        /// false so the caller aborts.
        /// </summary>
        public bool CheckBankFileExists(string bankPath)
        {
            var filePath = BankFileHelper.GetFilePathForBank(bankPath);
            if (!File.Exists(filePath))
            {
                AppDialogs.ShowDialog("bank file is missing. banks will be refleshed.");
                Restruct();
                return false;
            }
            return true;
        }

        bool CheckBoxFolderExists(string boxName)
        {
            string foldPath = BankFileHelper.GetFolderPathForBankBox(boxName);
            if (!Directory.Exists(foldPath))
            {
                AppDialogs.ShowDialog("folder is missing. banks will be refleshed.");
                Restruct();
                return false;
            }
            return true;
        }

        public void AddNewBankBoxCore(string boxName)
        {
            //note: DiskIOExceptionが起きうる
            string foldPath = Path.Combine(BankFileHelper.BanksRootDirectoryPath, boxName);
            DiskHelper.CreateDirectory(foldPath, true);
        }

        void AddNewBankBox(string boxName)
        {
            AddNewBankBoxCore(boxName);
            Restruct();
        }

        void DeleteBankBox(string boxName)
        {
            string foldPath = BankFileHelper.GetFolderPathForBankBox(boxName);
            DiskHelper.DeleteDirectory(foldPath, true);
            Restruct();
        }

        /// <summary>
        /// The rename fields are visible to listeners only during the Restruct call below and are
        /// reset afterwards.
        /// </summary>
        void RenameBankBox(string boxName, string newBoxName)
        {
            string oldPath = BankFileHelper.GetFolderPathForBankBox(boxName);
            string newPath = BankFileHelper.GetFolderPathForBankBox(newBoxName);
            restructInfo.BankBoxRenaming = boxName;
            restructInfo.BankBoxRenamed = newBoxName;
            // Pending edits are written to the old path before the folder moves, since after the
            // move they would target a path that no longer exists.
            SaveModifiedBanks();
            DiskHelper.MoveDirectory(oldPath, newPath, true);
            Restruct();
            restructInfo.BankBoxRenaming = null;
            restructInfo.BankBoxRenamed = null;
        }

        /// <summary>
        /// Writes a new bank file without rescanning; AddNewBank follows it with Restruct.
        /// </summary>
        public void AddNewBankCore(string bankPath)
        {
            SynthBankModel bank = new SynthBankModel(bankPath, true);
            bank.SaveToFile();
        }

        void AddNewBank(string bankPath)
        {
            AddNewBankCore(bankPath);
            Restruct();
        }

        void DeleteBank(string bankPath)
        {
            string fpath = BankFileHelper.GetFilePathForBank(bankPath);
            DiskHelper.DeleteFile(fpath, true);
            Restruct();
        }

        void RenameBank(string bankPath, string newBankPath)
        {
            string oldPath = BankFileHelper.GetFilePathForBank(bankPath);
            string newPath = BankFileHelper.GetFilePathForBank(newBankPath);
            // Saves first for the same reason as RenameBankBox: unsaved edits must reach the file
            // before it moves.
            SaveModifiedBanks();
            DiskHelper.MoveFile(oldPath, newPath, true);
            Restruct();
        }

        public void OpenBanksDirectory()
        {
            Process.Start(new ProcessStartInfo(BankFileHelper.BanksRootDirectoryPath) { UseShellExecute = true });
        }

        /// <summary>
        /// The new index is counted in the list before removal. For example, moving index 1 to
        /// index 3 removes the box and inserts it at 2, placing it just before the box that was at
        /// 3. Restruct then stores this order and reapplies it to the rebuilt list.
        /// </summary>
        public void ChangeBankBoxOrder(int boxIndex, int boxNewIndex)
        {
            if (boxIndex == boxNewIndex)
                return;
            var bank = BankBoxes[boxIndex];
            BankBoxes.Remove(bank);
            BankBoxes.Insert(boxNewIndex < boxIndex ? boxNewIndex : boxNewIndex - 1, bank);
            Restruct();
        }

        public bool OfferFactoryPresetsRecovery;
        bool factoryPresetsRecoverReq;

        /// <summary>
        /// Sets the request flag consumed by the next Restruct, which restores any preset whose
        /// file is missing and whose id is not already in use.
        /// </summary>
        public void RecoverFactoryPresets()
        {
            factoryPresetsRecoverReq = true;
            Restruct();
        }

        /// <summary>
        /// Moves a bank to a position in a box. Within one box only the order changes; across boxes
        /// the file moves too. In both cases the in-memory order is changed first, so the
        /// StoreOrders at the start of Restruct keeps the new position.
        /// </summary>
        public void MoveBankD(string bankPath, string dstBoxName, int dstIndex)
        {
            BankBook bank = this.GetBankBookByBankPath(bankPath);
            BankBox srcbox = this.GetBankBoxOfBank(bankPath);
            BankBox dstbox = this.GetBankBoxByBoxName(dstBoxName);
            if (srcbox == dstbox)
            {
                srcbox.ChangeOrderOfBankBook(bank, dstIndex);
            }
            else
            {
                // Dropping into a box that already holds a bank with the same name is refused with
                // a message, since the file move would collide.
                if (dstbox.BankBooks.Any(bk => bk.Name == bank.Name))
                {
                    string text = TextDefs.Texts["DropBankNameCollisionNotification"];
                    AppDialog.ShowMessage(text);
                    return;
                }
                srcbox.RemoveBook(bank);
                dstbox.InsertBook(bank, dstIndex);
                bank.ChangeOwnerBox(dstBoxName);

                string postBankPath = BankFileHelper.MakeBankPath(dstBoxName, bank.Name);

                string oldPath = BankFileHelper.GetFilePathForBank(bankPath);
                string newPath = BankFileHelper.GetFilePathForBank(postBankPath);
                DiskHelper.MoveFile(oldPath, newPath, true);
            }
            Restruct();
        }
        #region Model - View event handler

        public IAppDialogSupport AppDialog { get; set; }

        TextDefinitionModel TextDefs { get { return TextDefinitionModel.Instance; } }

        /// <summary>
        /// Fills the "{elementName}" placeholder of the text found under key.
        /// </summary>
        string GetTextForElement(string key, string elementName)
        {
            return TextDefs.Texts[key].Replace("{elementName}", elementName);
        }

        /// <summary>
        /// Checks first that the name can be a folder name, then that no loaded box already has it.
        /// Each failure shows its own message and returns false.
        /// </summary>
        bool CheckValidBoxNameD(string newBoxName)
        {
            // return true if valid box name
            if (!BankFileHelper.IsValidStringForFileName(newBoxName))
            {
                string text = GetTextForElement("GruopNameInvalidCharacterNotification", newBoxName);
                AppDialog.ShowMessage(text);
                return false;
            }
            if (GetBankBoxByBoxName(newBoxName) != null)
            {
                string text = GetTextForElement("GruopNameDuplicatedNotification", newBoxName);
                AppDialog.ShowMessage(text);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Duplicates are checked by full path, so the same bank name is rejected only within the
        /// same box.
        /// </summary>
        bool CheckValidBankNameD(string boxName, string newBankName)
        {
            // return true if valid bank name
            if (!BankFileHelper.IsValidStringForFileName(newBankName))
            {
                string text = GetTextForElement("BankNameInvalidCharacterNotification", newBankName);
                AppDialog.ShowMessage(text);
                return false;
            }
            string bankPath = BankFileHelper.MakeBankPath(boxName, newBankName);
            if (GetBankBookByBankPath(bankPath) != null)
            {
                string text = GetTextForElement("BankNameDuplicatedNotification", newBankName);
                AppDialog.ShowMessage(text);
                return false;
            }
            return true;
        }

        public async Task AddNewBankBoxD()
        {
            string text;
            // A null result means the dialog was cancelled; it returns silently, whereas an empty
            // string is reported as a blank name.
            if ((text = await AppDialog.GetInputText(TextDefs.Texts["GruopNameInputHeader"], "")) == null)
                return;
            if (text == "")
            {
                AppDialog.ShowMessage(TextDefs.Texts["BlankGruopNameNotification"]);
                return;
            }
            if (!CheckValidBoxNameD(text))
                return;
            AddNewBankBox(text);
        }

        public async Task DeleteBankBoxD(string boxName)
        {
            if (!CheckBoxFolderExists(boxName))
                return;
            string message = GetTextForElement("GroupDeleteConfirmation", boxName);
            if (!await AppDialog.AskUserYesNo(message))
                return;
            DeleteBankBox(boxName);
        }

        /// <summary>
        /// An unchanged name ends the rename before validation, which would otherwise report it as
        /// a duplicate of itself.
        /// </summary>
        public async Task RenameBankBoxD(string boxName)
        {
            if (!CheckBoxFolderExists(boxName))
                return;
            BankBox bankBox = GetBankBoxByBoxName(boxName);
            string text;
            if ((text = await AppDialog.GetInputText(TextDefs.Texts["GruopNameInputHeader"], bankBox.BoxName)) == null)
                return;
            if (text == "")
            {
                AppDialog.ShowMessage(TextDefs.Texts["BlankGruopNameNotification"]);
                return;
            }
            if (text == boxName)
                return;
            if (!CheckValidBoxNameD(text))
                return;
            RenameBankBox(boxName, text);
        }

        /// <summary>
        /// Returns true only when a bank was actually created; cancellation, a blank or invalid
        /// name, or a missing folder all return false.
        /// </summary>
        public async Task<bool> AddNewBankD(string boxName)
        {
            if (!CheckBoxFolderExists(boxName))
                return false;
            GetBankBoxByBoxName(boxName);
            string text;
            if ((text = await AppDialog.GetInputText(TextDefs.Texts["BankNameInputHeader"], "")) == null)
                return false;
            if (text == "")
            {
                AppDialog.ShowMessage(TextDefs.Texts["BlankBankNameNotification"]);
                return false;
            }
            if (!CheckValidBankNameD(boxName, text))
                return false;
            string bankPath = BankFileHelper.MakeBankPath(boxName, text);
            AddNewBank(bankPath);
            return true;
        }

        /// <summary>
        /// A missing file triggers a rescan and aborts. An unchanged name does nothing, and the new
        /// name must be unique within the same box.
        /// </summary>
        public async Task RenameBankD(string bankPath)
        {
            if (!CheckBankFileExists(bankPath))
                return;
            string boxName = BankFileHelper.GetBoxNameForBank(bankPath);
            string bankName = BankFileHelper.GetBankNameForBank(bankPath);
            string text;
            if ((text = await AppDialog.GetInputText(TextDefs.Texts["BankNameInputHeader"], bankName)) == null)
                return;
            if (text == "")
            {
                AppDialog.ShowMessage(TextDefs.Texts["BlankBankNameNotification"]);
                return;
            }
            if (bankName == text)
                return;
            if (!CheckValidBankNameD(boxName, text))
                return;
            string newBankPath = BankFileHelper.MakeBankPath(boxName, text);
            RenameBank(bankPath, newBankPath);
        }

        /// <summary>
        /// Deletes only after the file is confirmed present and the user agrees to the prompt.
        /// </summary>
        public async Task DeleteBankD(string bankPath)
        {
            if (!CheckBankFileExists(bankPath))
                return;
            string bankName = BankFileHelper.GetBankNameForBank(bankPath);
            string text = GetTextForElement("BankDeleteConfirmation", bankName);
            if (!await AppDialog.AskUserYesNo(text))
                return;
            DeleteBank(bankPath);
        }
        #endregion
    }
}
