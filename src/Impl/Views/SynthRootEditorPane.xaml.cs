/*
 * Root editor view that stacks the parameter, program bank, configuration, keyboard and color
 * editor panes under a guard grid and a foreground dialog. It registers its panes with the shared
 * color editor model, passes Connect and Disconnect on to the program bank pane, and treats a
 * click on the guard grid as closing the foreground dialog with a false result.
 */
using ArcTraxEditor.Impl.Models.ColorEdit;
using ArcTraxEditor.Impl.ViewModels;
using System.Windows;
using System.Windows.Input;
using VM = ArcTraxEditor.Impl.ViewModels.SynthEditorViewModelRoot;

namespace ArcTraxEditor.Impl.Views
{
    public partial class SynthRootEditorPane : System.Windows.Controls.UserControl
    {
        #region リソース

        private VM vm => DataContext as VM;

        #endregion


        #region ライフサイクル

        public SynthRootEditorPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 色制御エンジンの情報を構築する
        /// </summary>
        internal void SetupDynamicColoring()
        {
            var sc = ColorEditorModel.Instance;
            var panes = new System.Windows.Controls.UserControl[]
            {
                this,
                parameterEditorPane,
                keyboardPane,
                programBankPane,
                configPane,
            };
            // The color editor pane is not in this list; only this root and four of its sub-panes
            // are handed to the color model.
            sc.AddSubOrdinalPanes(panes);
        }

        /// <summary>
        /// Connection is handled by the program bank pane alone; the root adds no steps of its own.
        /// </summary>
        public void Connect()    { programBankPane.Connect(); }

        public void Disconnect() { programBankPane.Disconnect(); }

        #endregion


        #region foreground dialog

        /// <summary>
        /// 画面外クリックを受けて戻る
        /// </summary>
        private void foregroundGuardGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Passing false means a click outside the dialog closes it as cancelled rather than
            // confirmed.
            vm.ForegroundDialogViewModel.CloseWithResult(false);
        }

        #endregion

    }
}
