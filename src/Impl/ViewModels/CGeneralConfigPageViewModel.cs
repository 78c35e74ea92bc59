/*
 * Backs the general config page by forwarding shared config values, visibility flags that depend
 * on the host mode, and commands that delegate to ConfigurationOperator. The language check marks,
 * the banks location text and the reload notice stay in sync through handlers hooked in Connect
 * and removed in Disconnect. The constructor computes their first state, so the page is correct
 * before Connect runs. PaneManager must be set before the color editor toggle command is read.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using System.Linq;
    using System.Windows.Input;
    using AppGlobal;
    using Common;
    using Common.Base;
    using Common.ModelBase;
    using Models;
    using Models.ProgramBank;

    /// <summary>
    /// "GENERAL" config page mvvm logic
    /// </summary>
    internal class CGeneralConfigPageViewModel : CustomBindableBase
    {
        public TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

        public PInteger EditorPanelWidth
            => CommonConfigModel.Instance.EditorPanelWidth;

        public PBoolean IsScreenKeyboardVisible
            => CommonConfigModel.Instance.IsScreenKeyboardVisible;

        public PBoolean IsAnimationOn
            => CommonConfigModel.Instance.IsAnimationOn;

        /// <summary>
        /// Mirrors ExtensionConfigModel.HasChangd; refreshed at construction and whenever the
        /// expose-all-parameters option changes.
        /// </summary>
        public PBoolean ReloadRequestTextVisible { get; } = new PBoolean(false);

        public bool ScaleSliderVisible => EnvironmentInfo.IsVstMode;

        public bool ParameterExposureOptionVisible => EnvironmentInfo.IsVstMode;

        /// <summary>
        /// Unlike the other mode flags, this one is read once, when the view model is created.
        /// </summary>
        public bool DetailedConfigsVisible { get; } = EnvironmentInfo.IsRegularApp;

        public IForegroundPaneManager PaneManager { get; set; }

        private ConfigurationOperator ConfigOperator => ConfigurationOperator.Instance;

        // ------

        public ICommand ToggleColorEditorVisibilityCommand
            => GetCommand(PaneManager.ToggleColorEditPaneVisibility);

        public LanguageSelectionEntryViewModel[] LanguageEntries { get; }

        // -------

        public string BanksLocationDisplayText => ConfigOperator.BanksLocationDisplayText;

        public ICommand SetBankDirectoryDefaultCommand => GetCommand(ConfigOperator.SetBankDirectoryDefault);

        public ICommand OpenBankDirectorySelectorCommand => GetCommand(ConfigOperator.OpenBankDirectorySelector);

        // -------

        public ICommand OpenBackgroundImageFileSelectorCommand
            => GetCommand(ConfigOperator.OpenBackgroundImageFileSelector);

        public ICommand ClearBackgroundImageCommand
            => GetCommand(ConfigOperator.ClearBackgroundImage);

        public ICommand ImportColorConfigCommand
            => GetCommand(ConfigOperator.ImportColorConfig);

        public ICommand ExportColorConfigCommand
            => GetCommand(ConfigOperator.ExportColorConfig);

        public ICommand LoadDefaultColorConfigCommand
            => GetCommand(ConfigOperator.LoadDefaultColorConfig);

        // -------

        public PBoolean IsExposeAllParametersToHostEnabled
            => ExtensionConfigModel.Instance.ExposeAllParametersToHost;

        // some small helpers

        private void UpdateBanksLocationDispalyText()
        {
            // The display text is computed on each get, so raising a change notification is all a
            // refresh needs.
            Notify(nameof(BanksLocationDisplayText));
        }

        public CGeneralConfigPageViewModel()
        {
            LanguageEntries = TextDefs.AllLanguages
                .Select(lang => new LanguageSelectionEntryViewModel(lang))
                .ToArray();
            UpdateLanguageCheckStates();
            UpdateReloadRequestTextVisibility();
        }

        public void Connect()
        {
            // Each subscription here has a matching removal in Disconnect, so the two lists must
            // change together.
            BankSharedModel.Instance.BanksRootDirectoryChanged += UpdateBanksLocationDispalyText;
            TextDefs.CurrentLanguageChanged += UpdateLanguageCheckStates;
            IsExposeAllParametersToHostEnabled.ValueChanged += UpdateReloadRequestTextVisibility;
        }

        public void Disconnect()
        {
            BankSharedModel.Instance.BanksRootDirectoryChanged -= UpdateBanksLocationDispalyText;
            TextDefs.CurrentLanguageChanged -= UpdateLanguageCheckStates;
            IsExposeAllParametersToHostEnabled.ValueChanged -= UpdateReloadRequestTextVisibility;
        }

        private void UpdateLanguageCheckStates()
        {
            LanguageEntries.Iter(entry => entry.UpdateCheckState());
            // The banks text is built from language-dependent text definitions, so a language
            // switch must rebuild it too.
            UpdateBanksLocationDispalyText();
        }

        private void UpdateReloadRequestTextVisibility()
        {
            ReloadRequestTextVisible.Value = ExtensionConfigModel.Instance.HasChangd;
        }
    }

    /// <summary>
    /// One row in the language list; selecting it only changes the current language, and its check
    /// mark follows through the page view model's CurrentLanguageChanged handler while that page is
    /// connected.
    /// </summary>
    internal class LanguageSelectionEntryViewModel : CustomBindableBase
    {
        public string LangName { get; }

        public bool CheckState { get; set; }

        public PBoolean IsSelected { get; } = new PBoolean(false);

        public LanguageSelectionEntryViewModel(string langName)
        {
            LangName = langName;
        }

        public ICommand SelectCommand => GetCommand(Select);

        private void Select()
        {
            TextDefinitionModel.Instance.CurrentLanguage = LangName;
        }

        public void UpdateCheckState()
        {
            // CheckState is a plain property, so the explicit Notify is what tells the view it
            // changed; entries whose name matches the current language end up checked.
            CheckState = TextDefinitionModel.Instance.CurrentLanguage == LangName;
            Notify(nameof(CheckState));
        }
    }
}
