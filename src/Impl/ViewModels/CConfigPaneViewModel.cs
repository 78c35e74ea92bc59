/*
 * Hosts the config pane as one foreground pane, composing the general, device and about page view
 * models and handing detailed behavior to them. Visibility and closing go through the pane
 * manager, which must be assigned before PanelVisible or ClosePanel is used. Only the general page
 * takes part in Connect and Disconnect.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using System;
    using System.Windows.Media;
    using AppGlobal;
    using Common.GuiBase;
    using Common.ModelBase;
    using Models;

    /// <summary>
    /// CONFIG用viewmodel。
    /// </summary>
    /// <remarks>
    /// <see cref="IForegroundPaneManager"/>から見た1つのForegroundPaneに相当する、
    /// 但しCONFIG patternでは<see cref="Page"/>の子要素である<see cref="StackPanel"/>
    /// に相当。detailedな機能は下位viewmodelに委譲
    /// </remarks>
    internal class CConfigPaneViewModel : CustomBindableBase
    {
        public IForegroundPaneManager PaneManager { get; set; }

        public PBoolean PanelVisible => PaneManager.ConfigPaneVisible;

        public void ClosePanel() { PaneManager.HideConfigPane(); }

        public TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

        public CGeneralConfigPageViewModel GeneralConfigPageViewModel { get; }
            = new CGeneralConfigPageViewModel();

        public CDeviceConfigPageViewModel DeviceConfigPageViewModel { get; }
            = new CDeviceConfigPageViewModel();

        public CAboutConfigPageViewModel AboutConfigPageViewModel { get; }
            = new CAboutConfigPageViewModel();

        public FontFamily UiFontFamily { get; }

        public bool DeviceConfigVisible => EnvironmentInfo.IsStandaloneMode;

        public CConfigPaneViewModel()
        {
            // The parameterless constructor is for the designer only and leaves UiFontFamily null.
            Common.GuiBase.Envs.EnsureDesignTimeCall(".ctor");
        }

        public CConfigPaneViewModel(SynthEditorModelRoot controllerModel)
        {
            // The device page gets the controller model here, since it takes no constructor
            // argument for it.
            DeviceConfigPageViewModel.ControllerModel = controllerModel;
            UiFontFamily = new FontFamily("Yu Gothic UI");
            // Windows major version 6 or lower uses a different UI font.
            if (Environment.OSVersion.Version.Major <= 6)
            {
                UiFontFamily = new FontFamily("Meiryo UI");
            }
        }

        public void Connect()
        {
            GeneralConfigPageViewModel.Connect();
        }

        public void Disconnect()
        {
            GeneralConfigPageViewModel.Disconnect();
        }
    }
}
