/*
 * Turns mouse presses, drags and releases on the on-screen keyboard's key rectangles into note-on
 * and note-off calls on the keyboard view model. A click on the guard grid closes all foreground
 * panes. A pressed key captures the mouse, so moves and the release keep arriving at that key even
 * outside its bounds. When a drag reaches another tagged key rectangle, the old key is sent off
 * and releases capture, and the new key is sent on and takes capture. Capture therefore marks the
 * key that was last sent a note-on.
 */
using ArcTraxEditor.Common.GuiBase;
using ArcTraxEditor.Impl.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace ArcTraxEditor.Impl.Views
{

    public partial class SynthScreenKeyboardPane : System.Windows.Controls.UserControl
    {

        #region コンストラクタ

        public SynthScreenKeyboardPane()
        {
            InitializeComponent();
        }

        #endregion


        #region VM

        /// <summary>
        /// Read on every use, so it follows DataContext changes; it is null when the DataContext is
        /// some other type.
        /// </summary>
        private ScreenVirtualKeyboardViewModel vm => DataContext as ScreenVirtualKeyboardViewModel;

        #endregion

        #region グローバルキーイベント

        /// <summary>
        /// 画面外クリックを受けて戻る
        /// </summary>
        private void guardGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            vm.PaneManager.CloseAllForegroundPanes();
        }

        #endregion


        #region キー操作によるイベント

        /// <summary>
        /// 鍵盤クリック押下時
        /// </summary>
        private void keyRect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var me = sender as FrameworkElement;
            var noteKey = sender.GetDataContextAs<VirtualNoteKeyViewModel>();
            vm.SendVirtualKeyboardNote(noteKey.KeyIndex, true);
            // Capture makes later MouseMove and MouseUp events go to this rectangle even when the
            // pointer leaves it, which the drag and release handlers depend on.
            me.CaptureMouse();
        }

        /// <summary>
        /// 鍵盤クリック状態のドラッグ時
        /// </summary>
        private void keyRect_MouseMove(object sender, MouseEventArgs e)
        {
            var me = sender as FrameworkElement;
            if (me.IsMouseCaptured)
            {
                // Hit-tests under the pointer within keysBaseGrid for an element tagged as a key
                // rectangle; a null result means no key is under the pointer.
                var current = UiHelper.FindTaggedElementUnderPointer(e, keysBaseGrid, "tagKeyRect");
                // Only a move onto a different key switches notes; moving within the same key or
                // off all keys keeps the current note on.
                if (current != me && current != null)
                {
                    var prevOne = sender.GetDataContextAs<VirtualNoteKeyViewModel>();
                    vm.SendVirtualKeyboardNote(prevOne.KeyIndex, false);
                    // The old note is sent off before the new one is sent on, and capture moves to
                    // the new rectangle so its own MouseMove handler carries the drag on.
                    me.ReleaseMouseCapture();
                    var currentOne = current.GetDataContextAs<VirtualNoteKeyViewModel>();
                    vm.SendVirtualKeyboardNote(currentOne.KeyIndex, true);
                    current.CaptureMouse();
                }
            }
        }

        /// <summary>
        /// 鍵盤クリック解放時
        /// </summary>
        private void keyRect_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var me = sender as FrameworkElement;
            // Only the captured key sends a note-off, so a release over a key that was never
            // pressed does nothing.
            if (me.IsMouseCaptured)
            {
                var noteKey = sender.GetDataContextAs<VirtualNoteKeyViewModel>();
                vm.SendVirtualKeyboardNote(noteKey.KeyIndex, false);
                me.ReleaseMouseCapture();
            }
        }

        #endregion

    }
}
