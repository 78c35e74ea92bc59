/*
 * Carries out the configuration actions behind the general config page through one shared
 * instance. It formats the banks location text, changes the banks root directory, and picks,
 * checks and clears the background image. It also imports, exports or resets the color
 * configuration. File dialogs start in directories kept in the shared config manager, and
 * successful picks record the chosen directory for next time. A cancelled dialog returns null and
 * ends the action with no change.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using System.IO;
    using AppGlobal;
    using Common;
    using Common.Base;
    using Common.ModelBase;
    using General;
    using Models;
    using Models.ColorEdit;
    using Models.ParameterEditor;
    using Models.ProgramBank;

    internal class ConfigurationOperator
    {
        public static ConfigurationOperator Instance { get; } = new ConfigurationOperator();

        public TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

        public string BanksLocationDisplayText
        {
            get
            {
                string headerText = TextDefs["BanksRootDirectory"] + " : ";
                string sharedModelValue = BankSharedModel.Instance.BanksRootDirectory;
                // The default directory shows a localized label; any other directory shows only
                // its last path segment, so C:\Banks\Mine displays as the header plus Mine.
                if (sharedModelValue == StorageDefs.DefaultBanksRootDirectory)
                {
                    return headerText + TextDefs["BanksDefaultLocation"];
                }
                else
                {
                    return headerText + Path.GetFileName(sharedModelValue);
                }
            }
        }

        public void SetBankDirectoryDefault()
        {
            BankSharedModel.Instance.BanksRootDirectory =
            StorageDefs.DefaultBanksRootDirectory;
        }

        public void OpenBankDirectorySelector()
        {
            // The dialog starts at the substitute directory, which is updated together with the
            // real root after a successful pick.
            string fileDialogInitialFilePath = BankSharedModel.Instance.BanksRootDirectorySubstitute;
            string selectedDirectory = FileSelectionUtils.SelectFolderWithDialog(fileDialogInitialFilePath);

            if (selectedDirectory == null) { return; }

            BankSharedModel.Instance.BanksRootDirectory = selectedDirectory;
            BankSharedModel.Instance.BanksRootDirectorySubstitute = selectedDirectory;
        }

        private string TextAllFiles => TextDefinitionModel.Instance.Texts["AllFiles"];

        /// <summary>
        /// Standard file dialog filter made of label and pattern pairs separated by bars, here
        /// image types first and then all files.
        /// </summary>
        private string ImageFileSelectionFilter =>
            $@"Image Files(*.jpg;*.jpeg;*.png)|*.jpg;*.jpeg;*.png| {TextAllFiles}(*.*)|*.*";

        public void OpenBackgroundImageFileSelector()
        {
            string initialDir = CommonConfigManager.Instance.BackgroundImageLoadingDir;
            string selectedPath = FileSelectionUtils.SelectFileWithOpenFileDialog(
                ImageFileSelectionFilter, initialDir);
            if (selectedPath == null) { return; }

            // The extension is lowered before comparing, so photo.PNG is accepted; files picked
            // through the all-files filter with other extensions are rejected with a message.
            string ext = Path.GetExtension(selectedPath).ToLowerInvariant();
            if (ext == ".jpg" || ext == ".jpeg" || ext == ".png")
            {
                CommonConfigManager.Instance.BackgroundImagePath.Value = selectedPath;
                // The panel alpha is refreshed after the path is set, without reset; clearing the
                // image passes reset: true instead.
                ColorEditorModel.Instance.UpdatePanelAlpha(reset: false);
                CommonConfigManager.Instance.BackgroundImageLoadingDir = Path.GetDirectoryName(selectedPath);
            }
            else
            {
                AppDialogs.ShowDialog($"cannot load {selectedPath} as background image");
            }
        }

        public void ClearBackgroundImage()
        {
            CommonConfigManager.Instance.BackgroundImagePath.Value = "";
            ColorEditorModel.Instance.UpdatePanelAlpha(reset: true);
        }

        private string XmlFileFilter => $@"xml file(*.xml)|*.xml| {TextAllFiles}(*.*)|*.*";

        public void LoadDefaultColorConfig()
        {
            ColorEditorModel.Instance.LoadDefaultColorConfig();
        }

        public void ImportColorConfig()
        {
            string initialDir = CommonConfigManager.Instance.ColorConfigLoadingDir;
            string selectedPath = FileSelectionUtils.SelectFileWithOpenFileDialog(XmlFileFilter, initialDir);
            if (selectedPath == null) { return; }

            // Import and export share one remembered directory, stored before the file is read or
            // written.
            CommonConfigManager.Instance.ColorConfigLoadingDir = Path.GetDirectoryName(selectedPath);
            ColorEditorModel.Instance.LoadDataFromFile(selectedPath, true);
        }

        public void ExportColorConfig()
        {
            string initialDir = CommonConfigManager.Instance.ColorConfigLoadingDir;
            string selectedPath = FileSelectionUtils.SelectFileWithSaveFileDialog(XmlFileFilter, initialDir);
            if (selectedPath == null) { return; }

            CommonConfigManager.Instance.ColorConfigLoadingDir = Path.GetDirectoryName(selectedPath);
            ColorEditorModel.Instance.SaveDataToFile(selectedPath, true);
        }
    }
}
