using ArcTraxEditor;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using ArcTraxEditor.Impl.Models.ProgramBank;
using SynthHostStandIn;

namespace SynthEditor.Tests
{
    /// <summary>What the host does with the editor, through the creator and the COM root.</summary>
    public class HostJobsTests
    {
        static readonly int Cutoff = TestHost.Id(PRID.FilterCutoff);

        [Fact]
        public void HostSetsAndGetsAParameterWithoutEcho()
        {
            var host = new TestHost();
            // Drops the lines printed at start-up, so the assertion below sees only this test's
            // calls.
            host.TakeOutput();
            host.Root.SetParameter(Cutoff, 0.25);
            Assert.Equal(0.25, host.Root.GetParameter(Cutoff));
            // A value set by the host is not echoed back as an edit: the handler printed nothing.
            Assert.Empty(host.TakeOutput());
        }

        [Fact]
        public void UserEditOfAnExposedParameterReachesTheHost()
        {
            var host = new TestHost();
            host.TakeOutput();
            var knob = host.Param(PRID.FilterCutoff);
            knob.BeginEdit();
            knob.NormValue = 0.75;
            knob.EndEdit();
            // Begin, perform and end each reach the host once and in that order; Print writes 0.75
            // in the invariant culture.
            Assert.Equal(new[] { $"host: ParamEditBegin {Cutoff}", $"host: ParamEditPerform {Cutoff} 0.75", $"host: ParamEditEnd {Cutoff}" }, host.TakeOutput());
        }

        [Fact]
        public void StateLoadedIntoANewEditorRestoresValuesAndFilesTheProgramIntoImports()
        {
            var first = new TestHost();
            first.Root.SetParameter(Cutoff, 0.25);
            first.BankManager.RenameProgram("lead");
            var state = StandInHost.SaveState(first.Root);

            var second = new TestHost();
            // as while the bank pane is open in write mode: the state still goes to its own slot
            second.BankManager.IsProgramSelectionLocked = true;
            StandInHost.LoadState(second.Root, state);

            Assert.Equal(0.25, second.Root.GetParameter(Cutoff), 3);
            Assert.Equal("imports.bank00", second.BankManager.CurrentProgramBankPath);
            Assert.Equal("lead", second.BankManager.CurrentProgramModel.Name);
            // The loaded program is filed into imports.bank00, and that bank's file is written to
            // disk.
            Assert.True(File.Exists(BankFileHelper.GetFilePathForBank("imports.bank00")));
        }

        [Fact]
        public void EndSessionSavesWhatANewEditorReads()
        {
            var first = new TestHost();
            TextDefinitionModel.Instance.CurrentLanguage = "Japanese";
            ExtensionConfigModel.Instance.ExposeAllParametersToHost.Value = true;
            first.BankManager.SaveProgramWithNewName("saved name");
            var bankPath = first.BankManager.CurrentProgramBankPath;
            // Stop ends the session while the changed language and exposure option are set; they
            // are reset afterwards, so the second editor can have them only from what the end of
            // the session saved.
            first.Stop();
            TextDefinitionModel.Instance.CurrentLanguage = "English";
            ExtensionConfigModel.Instance.ExposeAllParametersToHost.Value = false;

            // Keeps the first editor's data folder, which holds the saved files.
            var second = new TestHost(freshDataFolder: false);
            Assert.Equal("Japanese", TextDefinitionModel.Instance.CurrentLanguage);
            Assert.True(second.Root.PreInitialize_GetParameterExposureOption());
            Assert.True(second.Infos.All(info => info.IsExposed));
            Assert.Equal(bankPath, second.BankManager.CurrentProgramBankPath);
            Assert.Equal("saved name", second.BankManager.CurrentProgramModel.Name);
            TextDefinitionModel.Instance.CurrentLanguage = "English";
            ExtensionConfigModel.Instance.ExposeAllParametersToHost.Value = false;
            second.Stop();
        }

        [Fact]
        public void CreatorGivesNullForAnUnknownClass()
        {
            Assert.Null(new ManagedComObjectCreator().CreateManagedComObject("ArcTraxEditor.NoSuchRoot"));
        }
    }
}
