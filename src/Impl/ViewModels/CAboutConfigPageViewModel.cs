/*
 * Backs the about page of the config pane with the shared text definitions and the application's
 * version display text.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using AppGlobal;
    using Common.ModelBase;

    /// <summary>
    /// "ABOUT" config page mvvm logic
    /// </summary>
    internal class CAboutConfigPageViewModel : CustomBindableBase
    {
        public TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

        public string AppVersionName => EnvironmentInfo.AppVersionDisplayText;
    }
}
