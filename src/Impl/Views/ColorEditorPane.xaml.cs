/*
 * Code-behind for a list of ColorEditEntry items that passes mouse actions to the
 * CColorEditPaneViewModel taken from DataContext. Pressing an entry selects it and shows a
 * selection preview while the mouse is captured. The preview is hidden when capture ends, whether
 * by release or otherwise. Right-clicking an entry selects it, and hovering over the context
 * menu's paste item shows a paste preview until the pointer leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ArcTraxEditor.Impl.Models.ColorEdit;
using ArcTraxEditor.Impl.ViewModels;
using ArcTraxEditor.Common.GuiBase;

namespace ArcTraxEditor.Impl.Views
{
    /// <summary>
    /// ColorEditorPane.xaml 的交互逻辑
    /// </summary>
    public partial class ColorEditorPane : UserControl
    {
        /// <summary>
        /// This is the entry whose selection preview is showing. It is non-null from MouseDown
        /// until capture is lost.
        /// </summary>
        ColorEditEntry highlightEntry = null;

        public ColorEditorPane()
        {
            InitializeComponent();
        }

        private CColorEditPaneViewModel BaseVm
        {
            get
            {
                // The view model is read on every use, so handlers always act on the current
                // DataContext.
                return this.DataContext as CColorEditPaneViewModel;
            }
        }

        private void entrySelElement_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right-click selects the entry under the pointer without starting a selection
            // preview.
            var entry = UiHelper.GetDataContextAs<ColorEditEntry>(sender);
            BaseVm.SelectedEditEntry = entry;
        }

        private void editEntriesListBox_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void pasteMenuItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BaseVm.ShowPastePreview();
        }

        private void pasteMenuItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BaseVm.HidePastePreview();
        }

        private void entrySelElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press while another entry still holds the preview is ignored, so each
            // ShowEntrySlectionPreview has exactly one matching hide.
            if (highlightEntry != null)
            {
                return;
            }

            var entry = UiHelper.GetDataContextAs<ColorEditEntry>(sender);
            BaseVm.SelectedEditEntry = entry;
            BaseVm.ShowEntrySlectionPreview(entry);
            highlightEntry = entry;
            (sender as UIElement).CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Releasing capture raises LostMouseCapture, so release and any other loss of capture end
        /// the preview along the same path.
        /// </summary>
        private void entrySelElement_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (sender as UIElement).ReleaseMouseCapture();
        }

        private void entrySelElement_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (highlightEntry != null)
            {
                BaseVm.HideEntrySelectionPreview(highlightEntry);
                // Clearing the field lets the next press start a new preview and makes any later
                // LostMouseCapture do nothing.
                highlightEntry = null;
            }
        }
    }
}
