/*
 * Drives the editor's view models against a TestHost, which supplies the bank manager, pane
 * manager, dialog, parameter root and recorded host output. Each test builds its own host and
 * calls a view model command or method. It answers any dialog through host.Answer, then checks the
 * bank manager, the shelf, files on disk or the host messages. The helpers build program and bank
 * view models and read shelf or bank-file state back. BankShelf.Instance and
 * TextDefinitionModel.Instance are shared singletons, so some tests restructure the shelf or reset
 * the language themselves.
 */
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Impl.ViewModels;
using ArcTraxEditor.Impl.ViewModels.ProgramBank;
using System.IO.Compression;
using System.Xml.Linq;

namespace SynthEditor.Tests
{
    /// <summary>
    /// The jobs that the window's views start, one level down: through the view models they bind,
    /// with the dialog answering as the user would.
    /// </summary>
    public class WindowJobsTests
    {
        /// <summary>
        /// Filter cutoff id in the form that Root.SetParameter and GetParameter take, resolved once
        /// through TestHost.Id.
        /// </summary>
        static readonly int Cutoff = TestHost.Id(PRID.FilterCutoff);
        /// <summary>
        /// Delta for Assert.Equal on values read back through the parameter root: one part in 4095
        /// (0xFFF), so 0.25 set and 0.2502 read still match.
        /// </summary>
        const double Quantum = 1.0 / 0xFFF;

        /// <summary>
        /// Returned unconnected; a test that needs ProgramSlots to follow the bank manager calls
        /// Connect and later Disconnect.
        /// </summary>
        static SynthProgramSelectionViewModel Programs(TestHost host) =>
            new SynthProgramSelectionViewModel(host.BankManager) { PaneManager = host.PaneManager };

        /// <summary>
        /// The host dialog is handed in so add, rename, delete and move prompts can be answered
        /// with host.Answer.
        /// </summary>
        static SynthBankSelectionViewModel Banks(TestHost host)
        {
            var banks = new SynthBankSelectionViewModel(host.BankManager) { AppDialog = host.Dialog };
            // Connected before it is returned, so every caller must Disconnect it.
            banks.Connect();
            return banks;
        }

        /// <summary>
        /// Box names in shelf order, taken as a snapshot so a later call can be compared with an
        /// earlier one.
        /// </summary>
        static string[] Boxes() => BankShelf.Instance.BankBoxes.Select(box => box.BoxName).ToArray();

        /// <summary>
        /// Reads the name from the bank's XML file rather than the in-memory model: Root, then
        /// Programs, then its index-th child, then Name. Yields null when that child has no Name,
        /// and ElementAt throws when the index is past the last program.
        /// </summary>
        static string ProgramNameInFile(string bankPath, int index) =>
            XDocument.Load(BankFileHelper.GetFilePathForBank(bankPath)).Root.Element("Programs").Elements().ElementAt(index).Element("Name")?.Value;

        // ---- programs

        [Fact]
        public void SelectingAProgramOfAnotherBankLoadsItsParameters()
        {
            var host = new TestHost();
            var programs = Programs(host);
            // Cutoff 0.25 is saved under the name "bright" in the current slot, which the later
            // display check shows is slot 0.
            host.Root.SetParameter(Cutoff, 0.25);
            host.BankManager.SaveProgramWithNewName("bright");
            var homeBank = host.BankManager.CurrentProgramBankPath;
            // Any bank other than the one holding the current program.
            var otherBank = BankShelf.Instance.BankBooks.First(book => book.BankPath != homeBank).BankPath;

            var banks = Banks(host);
            programs.Connect();
            banks.SelectBank(otherBank);
            // Slot 3 of the other bank is expected to hold the default cutoff of 0.5, so the
            // assertion proves its parameters were loaded into the root.
            programs.SelectProgram("3");
            Assert.Equal(0.5, host.Root.GetParameter(Cutoff), Quantum);

            banks.SelectBank(homeBank);
            // Slot labels read "index: name", so slot 0 of the home bank shows "0: bright" once
            // that bank is shown again.
            Assert.Equal("0: bright", programs.ProgramSlots[0].DisplayName);
            programs.SelectProgram("0");
            Assert.Equal(0.25, host.Root.GetParameter(Cutoff), Quantum);
            Assert.True(programs.ProgramSlots[0].IsCurrent.Value);

            // the current program moves within its bank, as another editor of the process swaps it, while another bank is shown
            banks.SelectBank(otherBank);
            host.BankManager.CurrentBankModel.Programs[5].SwapData(host.BankManager.CurrentProgramModel);
            Assert.Equal((homeBank, 5, otherBank), (host.BankManager.CurrentProgramBankPath, host.BankManager.CurrentProgramIndex, host.BankManager.ShownBankPath));
            Assert.Equal("bright", host.BankManager.CurrentProgramModel.Name);
            programs.Disconnect();
            banks.Disconnect();
        }

        [Fact]
        public void StepsToTheNextAndPreviousProgramWrappingAtTheEnds()
        {
            var host = new TestHost();
            var bar = new ProgramSelectionBarViewModel(host.BankManager) { PaneManager = host.PaneManager, AppDialog = host.Dialog };
            // From index 0, stepping -1 wraps to 23, which is the last of the 24 slots 0–23.
            bar.ShiftProgramSelectionCommand.Execute("-1");
            Assert.Equal(23, host.BankManager.CurrentProgramIndex);
            // 23 + 1 wraps to 0, and one more step reaches 1. That slot is empty, so its name
            // shows as "--------".
            bar.ShiftProgramSelectionCommand.Execute("1");
            bar.ShiftProgramSelectionCommand.Execute("1");
            Assert.Equal("1: --------", bar.CurrentProgramDisplayName);
        }

        [Fact]
        public void SavingInWriteModeStoresTheNamedProgramInTheBankFile()
        {
            var host = new TestHost();
            var programs = Programs(host);
            programs.Connect();
            var bar = new ProgramSelectionBarViewModel(host.BankManager) { PaneManager = host.PaneManager };
            // Opening the bank pane in write mode must also set the program view model's
            // IsWriteMode and show the guard pane, as the next assertion checks.
            bar.ShowProgramBankPaneWithWriteCommand.Execute(null);
            Assert.True(programs.IsWriteMode.Value && host.PaneManager.GuardPaneVisible.Value);
            // In write mode a slot selection only marks the save target; it does not load the
            // program.
            programs.SelectSavingProgram("7");
            Assert.True(programs.ProgramSlots[7].IsSaveTarget.Value);
            programs.SavingProgramName.Value = "pad";
            programs.SaveProgramCommand.Execute(null);
            programs.Disconnect();

            // Saving closes the bank pane and makes slot 7 the current program.
            Assert.False(host.PaneManager.ProgramBankPaneVisible.Value);
            Assert.Equal(7, host.BankManager.CurrentProgramIndex);
            var bankPath = host.BankManager.CurrentProgramBankPath;
            // The file is read only after host.Stop(), the point by which the test expects the
            // save to be on disk.
            host.Stop();
            Assert.Equal("pad", ProgramNameInFile(bankPath, 7));
        }

        [Fact]
        public void RenameAndResetAskTheUserAndCancelKeepsTheProgram()
        {
            var host = new TestHost();
            var programs = Programs(host);
            host.BankManager.SaveProgramWithNewName("bright");
            // Kept as a reference so Assert.Same below can show that renaming leaves the program's
            // data object in place.
            var saved = host.BankManager.CurrentProgramModel.Data;
            // The root is edited after the save, so the stored program differs from what the
            // editor shows.
            host.Root.SetParameter(Cutoff, 0.25);

            programs.RenameProgramCommand.Execute(null);
            // The rename prompt is prefilled with the current name.
            Assert.Equal("bright", host.Dialog.InputText);
            host.Answer(true, "lead");
            Assert.Equal("lead", host.BankManager.CurrentProgramModel.Name);
            Assert.Same(saved, host.BankManager.CurrentProgramModel.Data);

            // Reset asks first. Answering false leaves the data in place; answering true empties
            // the slot to the "--------" name and HasData false.
            programs.ResetProgramCommanad.Execute(null);
            host.Answer(false);
            Assert.True(host.BankManager.CurrentProgramModel.HasData);
            programs.ResetProgramCommanad.Execute(null);
            host.Answer(true);
            Assert.Equal("--------", host.BankManager.CurrentProgramModel.Name);
            Assert.False(host.BankManager.CurrentProgramModel.HasData);
        }

        [Fact]
        public void CutCopyPasteAskBeforeOverwritingAndSwapExchangesSlots()
        {
            var host = new TestHost();
            var programs = Programs(host);
            var slots = host.BankManager.CurrentBankModel.Programs;
            host.Root.SetParameter(Cutoff, 0.25);
            host.BankManager.SaveProgramWithNewName("lead");
            // Copies slot 0, which now holds "lead".
            programs.CopyProgramCommand.Execute(null);

            programs.SelectProgram("1");
            // Slot 1 is empty, so the paste goes through with no confirmation dialog.
            programs.PasteProgramCommand.Execute(null);
            Assert.False(host.Dialog.IsOpen);
            Assert.Equal("lead", slots[1].Name);

            programs.SelectProgram("2");
            // Slot 2 now holds a program, so the paste below asks before overwriting it, and
            // refusing keeps "other".
            host.BankManager.SaveProgramWithNewName("other");
            programs.PasteProgramCommand.Execute(null);
            host.Answer(false);
            Assert.Equal("other", slots[2].Name);

            programs.SelectProgram("0");
            // Cut empties the selected slot, here slot 0.
            programs.CutProgramCommand.Execute(null);
            Assert.Equal("--------", slots[0].Name);

            // SwapCopyProgram marks slot 1 and SwapPasteProgram on slot 2 exchanges the two, with
            // no dialog in between.
            programs.SelectProgram("1");
            programs.SwapCopyProgram();
            programs.SelectProgram("2");
            programs.SwapPasteProgram();
            Assert.Equal(("other", "lead"), (slots[1].Name, slots[2].Name));
            Assert.Equal(0.25, host.Root.GetParameter(Cutoff), Quantum);
        }

        // ---- banks and boxes

        [Fact]
        public void BoxesAndBanksAreAddedRenamedAndDeletedWithTheirFiles()
        {
            var host = new TestHost();
            var banks = Banks(host);
            banks.AddNewBankBoxCommand.Execute(null);
            host.Answer(true, "pads");
            // The box typed into the prompt must appear among the view model's entries, not only
            // on the shelf.
            Assert.Contains("pads", banks.BankBoxEntries.Select(box => box.BoxName));
            // The command parameter is the box name; the new bank's path is "box.bank".
            banks.AddNewBankToBoxCommand.Execute("pads");
            host.Answer(true, "soft");
            Assert.True(File.Exists(BankFileHelper.GetFilePathForBank("pads.soft")));

            banks.RenameBankCommand.Execute("pads.soft");
            host.Answer(true, "warm");
            // Renaming the box moves its folder, so "pads" is gone and the bank renamed to "warm"
            // is now "strings.warm".
            banks.RenameBankBoxCommand.Execute("pads");
            host.Answer(true, "strings");
            Assert.False(Directory.Exists(BankFileHelper.GetFolderPathForBankBox("pads")));
            Assert.True(File.Exists(BankFileHelper.GetFilePathForBank("strings.warm")));

            // Each delete asks first; confirming removes the bank file and then the box folder.
            banks.DeleteBankCommand.Execute("strings.warm");
            host.Answer(true);
            Assert.False(File.Exists(BankFileHelper.GetFilePathForBank("strings.warm")));
            banks.DeleteBankBoxCommand.Execute("strings");
            host.Answer(true);
            Assert.False(Directory.Exists(BankFileHelper.GetFolderPathForBankBox("strings")));
            Assert.DoesNotContain("strings", banks.BankBoxEntries.Select(box => box.BoxName));
            banks.Disconnect();
        }

        [Fact]
        public void BlankInvalidAndTakenNamesAreRefusedWithTheirNotification()
        {
            var host = new TestHost();
            var banks = Banks(host);
            var boxes = Boxes();
            var texts = TextDefinitionModel.Instance;
            // Each case pairs a name with the text key of the notification it must raise. The
            // expected message is that text with {elementName} replaced by the rejected name;
            // "user" is refused because that box already exists.
            foreach (var (name, key) in new[] { ("", "BlankGruopNameNotification"), ("a/b", "GruopNameInvalidCharacterNotification"), ("user", "GruopNameDuplicatedNotification") })
            {
                banks.AddNewBankBoxCommand.Execute(null);
                host.Answer(true, name);
                Assert.Equal(texts[key].Replace("{elementName}", name), host.Dialog.Message);
                // Dismisses the notification so the next prompt starts from a closed dialog.
                host.Answer(true);
            }
            // Same three checks for banks in the "user" box, where "bank0" already exists.
            foreach (var (name, key) in new[] { ("", "BlankBankNameNotification"), ("a/b", "BankNameInvalidCharacterNotification"), ("bank0", "BankNameDuplicatedNotification") })
            {
                banks.AddNewBankToBoxCommand.Execute("user");
                host.Answer(true, name);
                Assert.Equal(texts[key].Replace("{elementName}", name), host.Dialog.Message);
                host.Answer(true);
            }
            // None of the refused names may have left a box or bank behind.
            Assert.Equal(boxes, Boxes());
            Assert.Equal(new[] { "bank0" }, BankShelf.Instance.BankBoxes.First(box => box.BoxName == "user").BankBooks.Select(book => book.Name));
            banks.Disconnect();
        }

        [Fact]
        public void BankMovesToAnotherBoxUnlessThatBoxHasItsName()
        {
            var host = new TestHost();
            // The box is added straight on the shelf, and Restruct rebuilds it, before the view
            // model is made, so its entries include "pads".
            BankShelf.Instance.AddNewBankBoxCore("pads");
            BankShelf.Instance.Restruct();
            var banks = Banks(host);
            // Local lookups by bank path and box name, evaluated on each call so they see the
            // entries after each restructure.
            BankBookEntry Book(string path) => banks.BankBoxEntries.SelectMany(box => box.BankBookEntries).First(book => book.BankPath == path);
            BankBoxEntry Box(string name) => banks.BankBoxEntries.First(box => box.BoxName == name);

            // Moving the bank renames its file from the "user" path to the "pads" path.
            banks.MoveBank(Book("user.bank0"), Box("pads"), 0);
            Assert.True(File.Exists(BankFileHelper.GetFilePathForBank("pads.bank0")));
            Assert.False(File.Exists(BankFileHelper.GetFilePathForBank("user.bank0")));

            // The "user" box and a bank named bank0 are recreated, so moving "pads.bank0" back
            // hits a name already in that box.
            BankShelf.Instance.AddNewBankBoxCore("user");
            BankShelf.Instance.AddNewBankCore("user.bank0");
            BankShelf.Instance.Restruct();
            banks.MoveBank(Book("pads.bank0"), Box("user"), 0);
            // The move is refused with the collision notification, and the file stays where it
            // was.
            Assert.Equal(TextDefinitionModel.Instance["DropBankNameCollisionNotification"], host.Dialog.Message);
            Assert.True(File.Exists(BankFileHelper.GetFilePathForBank("pads.bank0")));
            host.Answer(true);
            banks.Disconnect();
        }

        [Fact]
        public void ReorderedBoxesKeepTheirOrderAcrossAStart()
        {
            var host = new TestHost();
            var banks = Banks(host);
            var before = Boxes();
            // The last box moves to index 0, so the new first name equals the old last name.
            banks.ChangeBankBoxOrder(before.Length - 1, 0);
            var after = Boxes();
            Assert.Equal(before.Last(), after.First());
            banks.Disconnect();
            // The order is only kept across a start once it is written with SaveConfig.
            BankShelf.Instance.SaveConfig();

            // A host that keeps the data folder reloads the shelf from the saved configuration.
            new TestHost(freshDataFolder: false);
            Assert.Equal(after, Boxes());
        }

        [Fact]
        public void DeletedFactoryPresetIsOfferedAndRecovered()
        {
            var host = new TestHost();
            var banks = Banks(host);
            var preset = BankFileHelper.GetFilePathForBank("factory presets.preset1");
            // Deleting the preset file is not enough on its own; Restruct makes the shelf see the
            // gap, and that is what shows the recover command.
            File.Delete(preset);
            BankShelf.Instance.Restruct();
            Assert.True(banks.RecoverFactoryPresetsCommandVisible);
            // Recovering writes the file back and hides the command again.
            banks.RecoverFactoryPresetsCommand.Execute(null);
            Assert.True(File.Exists(preset));
            Assert.False(banks.RecoverFactoryPresetsCommandVisible);
            banks.Disconnect();
        }

        // ---- import

        [Fact]
        public void SingleBankImportsIntoTheUserBoxAndAnOverwriteAsksAgain()
        {
            var host = new TestHost();
            var source = Path.Combine(Path.GetTempPath(), "synth-editor-tests", "imported.xml");
            File.Copy(BankFileHelper.GetFilePathForBank("user.bank0"), source, true);
            var importer = ExternalBankImportionHelper.Instance;

            // A drop of several files awaits each import in turn, so each ends only with its answer.
            var import = importer.TryImportBankFromSingleXmlFile(source);
            Assert.False(import.IsCompleted);
            host.Answer(true);
            Assert.True(import.IsCompleted);
            // A single file is imported into the "user" box under its file name without extension.
            Assert.True(BankShelf.Instance.CheckBankExistsByBankPath("user.imported"));

            // The second import of the same name gets one more prompt after the first: an
            // overwrite confirmation naming the bank, which is refused here.
            importer.TryImportBankFromSingleXmlFile(source);
            host.Answer(true);
            Assert.Equal(TextDefinitionModel.Instance["SingleBankOverwriteConfirmation"].Replace("{name}", "imported"), host.Dialog.Message);
            host.Answer(false);

            var notABank = Path.Combine(Path.GetTempPath(), "synth-editor-tests", "notes.xml");
            File.WriteAllText(notABank, "<notes/>");
            // A file whose root is not a bank opens no dialog and adds no bank.
            importer.TryImportBankFromSingleXmlFile(notABank);
            Assert.False(host.Dialog.IsOpen);
            Assert.False(File.Exists(BankFileHelper.GetFilePathForBank("user.notes")));
        }

        [Fact]
        public void ZipOfBanksImportsAsABox()
        {
            var host = new TestHost();
            // A folder named by a new GUID keeps each run's files apart in the shared temp
            // directory.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "synth-editor-tests", Guid.NewGuid().ToString("N"))).FullName;
            File.Copy(BankFileHelper.GetFilePathForBank("user.bank0"), Path.Combine(folder, "a.xml"));
            File.Copy(BankFileHelper.GetFilePathForBank("user.bank0"), Path.Combine(folder, "b.xml"));
            // The zip sits next to the folder, and its name without extension, "<guid>-drums",
            // becomes the box name.
            var zip = folder + "-drums.zip";
            ZipFile.CreateFromDirectory(folder, zip);

            ExternalBankImportionHelper.Instance.TryImportBanksFromZipFile(zip);
            // The confirmation counts the banks found in the archive, here the two copies.
            Assert.Contains("2 banks", host.Dialog.Message);
            host.Answer(true);
            var box = Path.GetFileNameWithoutExtension(zip);
            // Each entry becomes a bank named after its file, so a.xml and b.xml give "<box>.a"
            // and "<box>.b".
            Assert.True(BankShelf.Instance.CheckBankExistsByBankPath(box + ".a"));
            Assert.True(BankShelf.Instance.CheckBankExistsByBankPath(box + ".b"));
        }

        // ---- parameters

        [Fact]
        public void RandomizeSparesTheExcludedParametersAndResetLoadsTheDefaults()
        {
            var host = new TestHost();
            var model = host.Models.ParamEditorModel;
            var glide = host.Param(PRID.GlideRate);
            var excSource = host.Param(PRID.FilterCutoff, PMID.ExcSource);
            // Both values are moved off their defaults so the assertions after the randomize can
            // tell a spared parameter from one that was reset.
            glide.NormValue = 0.3;
            excSource.SelectionIndexValue = 1;
            var before = model.AllParameterModels.Values.Select(p => p.NormValue).ToArray();

            model.ParameterRandomize();
            Assert.Equal(0.3, glide.NormValue);
            Assert.Equal(1, excSource.SelectionIndexValue);
            // Counts parameters whose normalized value differs from its snapshot; more than 100
            // must change, which leaves room for the few that happen to land on their old value.
            Assert.True(model.AllParameterModels.Values.Select(p => p.NormValue).Zip(before).Count(pair => pair.First != pair.Second) > 100);

            model.LoadDefaultProgramData();
            // Defaults give cutoff 0.5, excitation source index 0 and oscillator 1 in Semi pitch
            // mode.
            Assert.Equal(0.5, host.Root.GetParameter(Cutoff), Quantum);
            Assert.Equal(0, excSource.SelectionIndexValue);
            Assert.Equal((int)PkPitchMode.Semi, host.Param(PRID.Osc1PitchMode).SelectionEnumValueCode);
        }

        [Fact]
        public void ExcitationSourceTurnsTheKnobToTheOutputLevel()
        {
            var host = new TestHost();
            var cutoff = host.Models.ParamEditorModel.MotionKnobModels[PRID.FilterCutoff];
            // A null first argument is enough here; only the knob's level binding is checked.
            var knob = new MotionKnobViewModel(null, cutoff);
            knob.Connect();
            // A nonzero excitation source binds the knob to the same DisplayLevel instance, and
            // index 0 binds it back to PlainLevel.
            cutoff.ExcSource.SelectionIndexValue = 1;
            Assert.Same(cutoff.DisplayLevel, knob.KnobLevel);
            cutoff.ExcSource.SelectionIndexValue = 0;
            Assert.Same(cutoff.PlainLevel, knob.KnobLevel);
            knob.Disconnect();
        }

        [Fact]
        public void PitchModeSetsThePitchKnobsStepCount()
        {
            var host = new TestHost();
            var mode = host.Param(PRID.Osc2PitchMode);
            var pitch = host.Models.ParamEditorModel.MotionKnobModels[PRID.Osc2Pitch];
            // Pitch mode index 0 gives both the plain and first motion level 6 steps; index 2
            // leaves the plain level with 0.
            mode.SelectionIndexValue = 0;
            Assert.Equal((6, 6), (pitch.PlainLevel.StepCount, pitch.MotionLevel1.StepCount));
            mode.SelectionIndexValue = 2;
            Assert.Equal(0, pitch.PlainLevel.StepCount);
        }

        // ---- screen keyboard

        [Fact]
        public void KeyPressAndReleaseSendTheNoteOfTheOctaveShift()
        {
            var host = new TestHost();
            var keyboard = new ScreenVirtualKeyboardViewModel(host.Models.ScreenKeyboardModel) { PaneManager = host.PaneManager };
            // With octave shift index 3, key index 2 sends note 62, so key 0 stands for note 60.
            keyboard.OctaveShiftSlot.SelectionIndexValue = 3;
            // Drains output sent so far so only the two key messages are compared.
            host.TakeOutput();
            keyboard.SendVirtualKeyboardNote(2, true);
            keyboard.SendVirtualKeyboardNote(2, false);
            Assert.Equal(new[] { "host: SendPlayingNote 62 True -1", "host: SendPlayingNote 62 False -1" }, host.TakeOutput());
        }

        [Fact]
        public void NotesTheHostPlaysLightTheirKeys()
        {
            var host = new TestHost();
            var keyboard = new ScreenVirtualKeyboardViewModel(host.Models.ScreenKeyboardModel) { PaneManager = host.PaneManager };
            keyboard.Connect();
            // Voice 4 reports note 50, which the animation frame maps to key index 2 at the
            // default octave shift; -1 marks the voice idle and clears the highlight.
            host.Handler.VoiceNotes[4] = 50;
            host.Models.ScreenKeyboardModel.ProcessAnimationFrame();
            Assert.Equal(new[] { 2 }, keyboard.NoteKeys.Where(key => key.IsHighlighted.Value).Select(key => key.KeyIndex));
            host.Handler.VoiceNotes[4] = -1;
            host.Models.ScreenKeyboardModel.ProcessAnimationFrame();
            Assert.DoesNotContain(keyboard.NoteKeys, key => key.IsHighlighted.Value);
            keyboard.Disconnect();
        }

        // ---- configuration

        [Fact]
        public void ChoosingJapaneseSwitchesTheTextsAndIsSaved()
        {
            var host = new TestHost();
            var general = new CGeneralConfigPageViewModel { PaneManager = host.PaneManager };
            general.Connect();
            // Selecting the entry switches the texts at once and leaves it as the only checked
            // language.
            general.LanguageEntries.First(entry => entry.LangName == "Japanese").SelectCommand.Execute(null);
            Assert.Equal("バンク名", TextDefinitionModel.Instance["BankNameInputHeader"]);
            Assert.Equal(new[] { "Japanese" }, general.LanguageEntries.Where(entry => entry.CheckState).Select(entry => entry.LangName));
            general.Disconnect();
            // The configuration file is read after host.Stop(). The shared text singleton is set
            // back to English so other tests see English texts.
            host.Stop();
            TextDefinitionModel.Instance.CurrentLanguage = "English";
            Assert.Equal("Japanese", XDocument.Load(StorageDefs.CommonConfigFilePath).Root.Element("Language").Value);
        }

        [Fact]
        public void BankFolderSetBackToDefaultRestructuresTheShelf()
        {
            var host = new TestHost();
            var general = new CGeneralConfigPageViewModel { PaneManager = host.PaneManager };
            var elsewhere = Directory.CreateDirectory(Path.Combine(StorageDefs.BaseDir, "elsewhere")).FullName;
            // Pointing the banks root at an empty folder restructures the shelf to the "user" box
            // alone, and the location text shows the new folder.
            BankSharedModel.Instance.BanksRootDirectory = elsewhere;
            Assert.Equal(new[] { "user" }, Boxes());
            Assert.EndsWith("elsewhere", general.BanksLocationDisplayText);

            ConfigurationOperator.Instance.SetBankDirectoryDefault();
            // The names are sorted so the check does not depend on the order the shelf lists the
            // two boxes in.
            Assert.Equal(new[] { "factory presets", "user" }, Boxes().OrderBy(name => name));
            Assert.EndsWith(TextDefinitionModel.Instance["BanksDefaultLocation"], general.BanksLocationDisplayText);
        }

        [Fact]
        public void ChangingTheExposureOptionShowsTheReloadNotice()
        {
            var host = new TestHost();
            var general = new CGeneralConfigPageViewModel { PaneManager = host.PaneManager };
            general.Connect();
            // Any change to the exposure option shows the reload notice, and setting it back hides
            // it.
            general.IsExposeAllParametersToHostEnabled.Value = true;
            Assert.True(general.ReloadRequestTextVisible.Value);
            general.IsExposeAllParametersToHostEnabled.Value = false;
            Assert.False(general.ReloadRequestTextVisible.Value);
            general.Disconnect();
        }
    }
}
