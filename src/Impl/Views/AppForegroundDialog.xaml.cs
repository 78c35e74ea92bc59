/*
 * Code-behind for a dialog that shows one button, two buttons or a text box, and reports the
 * choice to an AppForegroundDialogViewModel through CloseWithResult. It follows the current
 * DataContext view model and listens for its DialogShown event to focus the control that matches
 * the UiType. For text input, an overlay covers the visible TextBox. Both an overlay click and
 * DialogShown open a FloatingTextInputDialog over that box, and Enter there counts as the primary
 * button.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ArcTraxEditor.Impl.Views
{
    /// <summary>
    /// AppForegroundDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AppForegroundDialog : UserControl
    {
        /// <summary>
        /// Kept so the DialogShown handler can be removed from the previous view model when
        /// DataContext changes.
        /// </summary>
        AppForegroundDialogViewModel vm = null;

        public AppForegroundDialog()
        {
            InitializeComponent();
            this.DataContextChanged += AppForegroundDialog_DataContextChanged;
        }

        void AppForegroundDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing first stops a replaced view model from still moving focus in this
            // control.
            if (vm != null)
            {
                vm.DialogShown -= vm_DialogShown;
            }

            // A DataContext of any other type leaves vm null with no subscription.
            vm = this.DataContext as AppForegroundDialogViewModel;
            if (vm != null)
            {
                vm.DialogShown += vm_DialogShown;
            }
        }

        void vm_DialogShown(AppForegroundDialogViewModel.UiType uiType)
        {
            if (uiType == AppForegroundDialogViewModel.UiType.SingleButton)
            {
                sb_primaryButton.Focus();
            }
            else if (uiType == AppForegroundDialogViewModel.UiType.DoubleButton)
            {
                db_primaryButton.Focus();
            }
            else if (uiType == AppForegroundDialogViewModel.UiType.TextInput)
            {
                // Text input is opened later through TimerHelper.ExecuteLater rather than being
                // called directly.
                TimerHelper.ExecuteLater(10, ShowFloatingTextInputDialog);
            }
        }

        private void primaryButton_Click(object sender, RoutedEventArgs e)
        {
            // Both primary buttons and the bottom button share this handler.
            vm.CloseWithResult(true);
        }

        private void secondaryButton_Click(object sender, RoutedEventArgs e)
        {
            vm.CloseWithResult(false);
        }

        async void ShowFloatingTextInputDialog()
        {
            var dlg = new FloatingTextInputDialog();
            // The floating box edits inputTextBox through the two-way binding, so the text is
            // already in place. A false result, from deactivation, leaves this dialog open.
            var dlgResult = await dlg.GetUserInputText(inputTextBox);
            if (dlgResult)
            {
                vm.CloseWithResult(true);
            }
        }

        private void inputTextBoxOverlay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowFloatingTextInputDialog();
        }
    }
}
