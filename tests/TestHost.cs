using ArcTraxEditor;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Impl.ViewModels;
using ArcTraxEditor.RootComWrapper;
using ArcTraxEditor.Taltavio;
using SynthHostStandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SynthEditor.Tests
{
    /// <summary>
    /// The editor as the stand-in host starts it, over a data folder of its own, with the dialog
    /// and the pane manager joined to the models as the editor root joins them.
    /// </summary>
    class TestHost
    {
        public StringWriter Output { get; } = new StringWriter();
        public PrintingHostHandler Handler { get; }
        public IAxeSynthesizerEditorRoot Root { get; }
        public AxmParameterInfo[] Infos { get; }
        public SynthEditorModelRoot Models => ((SynthesizerEditorComRoot)Root).Root.ModelRoot;
        public SynthProgramBankManager BankManager => Models.BankDomainModel.BankManager;
        public AppForegroundDialogViewModel Dialog { get; } = new AppForegroundDialogViewModel();
        public ForegroundPaneManager PaneManager { get; } = new ForegroundPaneManager();

        static TestHost current;

        public TestHost(bool freshDataFolder = true)
        {
            // the editor that an earlier test started stops reacting to the shared models
            current?.Models?.Disconnect();
            current = this;
            // dialogs answer synchronously, as the user's click completes them
            SynchronizationContext.SetSynchronizationContext(null);
            if (freshDataFolder)
            {
                UseFreshDataFolder();
            }
            // each start reads the settings of its own data folder, as a new process would
            CommonConfigModel.Instance = null;
            Handler = new PrintingHostHandler(Output);
            Root = StandInHost.Start(Handler, out var infos);
            Infos = infos;
            BankShelf.Instance.AppDialog = Dialog;
            ExternalBankImportionHelper.Instance.AppDialog = Dialog;
            BankManager.AppDialog = Dialog;
            Models.ScreenKeyboardModel.AppDialog = Dialog;
            AppDialogSupport.Current = Dialog;
            PaneManager.Connect();
        }

        public static string UseFreshDataFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "synth-editor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            return dir;
        }

        public static int Id(PRID prid, PMID pmid = PMID.PlainLevel) => ParamDefs.GetSeqId(prid, pmid);

        public ParameterModel Param(PRID prid, PMID pmid = PMID.PlainLevel) => Models.ParamEditorModel.GetParamModel(prid, pmid);

        public string[] TakeOutput()
        {
            var lines = Output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
            Output.GetStringBuilder().Clear();
            return lines;
        }

        /// <summary>Answers the open dialog as the user would.</summary>
        public void Answer(bool ok, string text = null)
        {
            Assert.True(Dialog.IsOpen);
            if (text != null)
            {
                Dialog.InputText = text;
            }
            Dialog.CloseWithResult(ok);
        }

        public void Stop()
        {
            Root.EndSession();
            Root.Terminate();
        }
    }
}
