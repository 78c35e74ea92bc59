/*
 * Code-behind for the parameter editing pane: when a view model is assigned it hands the
 * motion-wave canvas size to the view model's parameter host, and a click on the mask grid runs
 * the view model's command that closes all foreground panes.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace ArcTraxEditor.Impl.Views
{
    public partial class SynthParameterEditorPane : System.Windows.Controls.UserControl
    {


        #region コンストラクタ

        public SynthParameterEditorPane()
        {
            InitializeComponent();
            this.DataContextChanged += SynthParameterEditorPane_DataContextChanged;
        }

        #endregion


        #region VM

        private ParameterEditorPaneViewModel vm => DataContext as ParameterEditorPaneViewModel;

        /// <summary>
        /// VM操作時のGui処理
        /// </summary>
        private void SynthParameterEditorPane_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // DataContextChanged also fires when the context is cleared, so a null context is
            // skipped before the view model is read.
            if (this.DataContext == null) { return; }
            // These are the canvas's Width and Height properties rather than ActualWidth and
            // ActualHeight, so the host gets the declared size, which WPF reports as NaN when none
            // is set.
            vm.ParameterHost.MotionWaveScopeWidth = motionWaveCanvas.Width;
            vm.ParameterHost.MotionWaveScopeHeight = motionWaveCanvas.Height;
        }

        #endregion

        #region グローバルキーイベント

        private void maskGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            vm.CloseAllForegroundPanesCommand.Execute(null);
        }

        #endregion

    }
}
