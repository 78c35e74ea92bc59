/*
 * Checks the rules that the editor's jobs rest on: the packed program data round trip, what a
 * first start shelves, the text sets, per-host common settings and the answers of the foreground
 * dialog. All but the dialog test start a TestHost for its data folder and singletons; the dialog
 * test builds its own dialog and clears the synchronization context itself.
 */
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Impl.ViewModels;

namespace SynthEditor.Tests
{
    /// <summary>The rules that the editor's jobs rest on.</summary>
    public class ModelRulesTests
    {
        [Fact]
        public void ProgramDataRoundTripKeepsEveryValueAndTheEnumFlag()
        {
            var host = new TestHost();
            var source = host.Models.ParamEditorModel;
            // Randomized so that the round trip is checked on varied values, not on defaults.
            source.ParameterRandomize();
            host.Param(PRID.FilterCutoff, PMID.IsSyncMode).BoolValue = true;
            var time = host.Param(PRID.FilterCutoff, PMID.MotionTime);
            time.StepCount = time.ParamInfo.AltStepCount;
            time.NormValue = 3.0 / 15;

            // A second model over the same handler, connected but left at its own values, receives
            // the data.
            var target = new ParameterEditorModel(new ArcTraxEditor.AxeEditorHostHandlerAdapter(host.Handler));
            target.Connect();
            target.ImportPackedData(source.ExportPackedData());

            foreach (var prm in source.AllParameterModels.Values.Where(p => p.ParamInfo.IsProgramData))
            {
                // Each value may differ by up to 1/0xFFF, about 0.000244.
                Assert.Equal(prm.NormValue, target.AllParameterModels[prm.ParamInfo.ParameterId].NormValue, 1.0 / 0xFFF);
            }
            // The stepped sync-mode motion time must match to nine places, far tighter than the
            // general tolerance.
            Assert.Equal(3.0 / 15, target.GetParamModel(PRID.FilterCutoff, PMID.MotionTime).NormValue, 9);
        }

        [Fact]
        public void FirstStartShelvesTheFactoryPresetsAndAUserBank()
        {
            new TestHost();
            var banks = BankShelf.Instance.BankBooks.Select(book => book.BankPath).OrderBy(p => p);
            // Sorted, so the check covers which banks exist, not the order in which they were
            // shelved.
            Assert.Equal(new[] { "factory presets.preset0", "factory presets.preset1", "user.bank0" }, banks);
            Assert.False(BankShelf.Instance.OfferFactoryPresetsRecovery);
        }

        [Fact]
        public void TextSetsLoadInBothLanguagesAndAMissingKeyShowsDashes()
        {
            new TestHost();
            var texts = TextDefinitionModel.Instance;
            Assert.Equal(new[] { "English", "Japanese" }, texts.AllLanguages.OrderBy(l => l));
            texts.CurrentLanguage = "Japanese";
            Assert.Equal("バンク名", texts["BankNameInputHeader"]);
            texts.CurrentLanguage = "English";
            Assert.Equal("Bank name", texts["BankNameInputHeader"]);
            // A key missing from the set gives dashes rather than an exception.
            Assert.Equal("---", texts["NoSuchKey"]);
        }

        [Fact]
        public void CommonConfigRoundTripsPerHostWithDefaultsForANewHost()
        {
            new TestHost();
            var saved = CommonConfigModel.Instance;
            saved.EditorPanelWidth.Value = 1234;
            saved.IsScreenKeyboardVisible.Value = false;
            saved.IsAnimationOn.Value = false;
            CommonConfigManager.Instance.SaveConfig();

            // Clearing the instance makes Initialize build a new model, which must read back the
            // saved values.
            CommonConfigModel.Instance = null;
            CommonConfigManager.Instance.Initialize("stand-in host");
            var read = CommonConfigModel.Instance;
            Assert.NotSame(saved, read);
            Assert.Equal((1234, false, false), (read.EditorPanelWidth.Value, read.IsScreenKeyboardVisible.Value, read.IsAnimationOn.Value));

            CommonConfigModel.Instance = null;
            // A host name with nothing saved gets the defaults: width 1000, with the keyboard and
            // animation on.
            CommonConfigManager.Instance.Initialize("another host");
            var fresh = CommonConfigModel.Instance;
            Assert.Equal((1000, true, true), (fresh.EditorPanelWidth.Value, fresh.IsScreenKeyboardVisible.Value, fresh.IsAnimationOn.Value));
            CommonConfigModel.Instance = read;
        }

        [Fact]
        public async Task DialogAnswersOkCancelTextAndBackRequest()
        {
            // Cleared as TestHost does, so that dialogs answer synchronously when CloseWithResult
            // runs.
            SynchronizationContext.SetSynchronizationContext(null);
            var dialog = new AppForegroundDialogViewModel();
            var shown = new List<AppForegroundDialogViewModel.UiType>();
            dialog.DialogShown += shown.Add;

            var ok = dialog.AskUserOkCancel("sure?");
            Assert.True(dialog.IsOpen);
            dialog.CloseWithResult(true);
            Assert.True(await ok);
            Assert.False(dialog.IsOpen);

            var no = dialog.AskUserYesNo("sure?");
            dialog.CloseWithResult(false);
            Assert.False(await no);

            var text = dialog.GetInputText("name", "bank0");
            Assert.Equal("bank0", dialog.InputText);
            dialog.InputText = "bass";
            dialog.CloseWithResult(true);
            Assert.Equal("bass", await text);

            var cancelled = dialog.GetInputText("name", "bank0");
            // A back request closes the open dialog, and its text task gives null; with no dialog
            // open, it returns false.
            Assert.True(dialog.HandleBackRequest());
            Assert.Null(await cancelled);
            Assert.False(dialog.HandleBackRequest());

            dialog.ShowMessage("done");
            Assert.True(dialog.SingleButtonVisible.Value);
            // Ok-cancel and yes-no both show as DoubleButton, and each text input and the message
            // add their own entries, five in all.
            Assert.Equal(new[] { AppForegroundDialogViewModel.UiType.DoubleButton, AppForegroundDialogViewModel.UiType.DoubleButton,
                AppForegroundDialogViewModel.UiType.TextInput, AppForegroundDialogViewModel.UiType.TextInput, AppForegroundDialogViewModel.UiType.SingleButton }, shown);
        }
    }
}
