/*
 * Shows a borderless, topmost window whose own TextBox sits exactly over another TextBox, so text
 * is typed in a separate floating window. GetUserInputText binds the floating box's Text two-way
 * to the caller's box and copies its size, font, padding and MaxLength. It then shows the window
 * and waits for it to stop being visible. Enter closes the window with a true result. Losing
 * activation closes it with false and then calls VirtualOperation.GenerateVirtualClick.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.GuiBase;
using ArcTraxEditor.Impl.General;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace ArcTraxEditor.Impl.Views
{
    /// <summary>
    /// FloatingTextInputDialog.xaml 的交互逻辑
    /// </summary>
    public partial class FloatingTextInputDialog : Window
    {
        /// <summary>
        /// This flag is returned by GetUserInputText. It stays false unless the Enter handler sets
        /// it before closing.
        /// </summary>
        bool closeWithEnter = false;

        public FloatingTextInputDialog()
        {
            InitializeComponent();
        }

        private void UpdateBounds(TextBox tb)
        {
            textBox.Width = tb.Width;
            textBox.Height = tb.Height;
            textBox.FontSize = tb.FontSize;
            textBox.Padding = tb.Padding;

            // Window bounds come from tb's top-left and bottom-right corners in screen
            // coordinates. For example, corners at (100,200) and (300,230) give Left 100, Top 200,
            // Width 200 and Height 30.
            Point p1 = tb.PointToScreen(new Point(0, 0));
            Point p2 = tb.PointToScreen(new Point(tb.ActualWidth, tb.ActualHeight));

            this.Left = p1.X;
            this.Top = p1.Y;
            this.Width = p2.X - p1.X;
            this.Height = p2.Y - p1.Y;
        }

        public void SetFocusOnTextBox()
        {
            // The caret goes after the last character, so typing continues the existing text.
            textBox.SelectionStart = textBox.Text.Length;
            textBox.Focus();
        }

        public async Task<bool> GetUserInputText(TextBox backTextbox)
        {
            // The PropertyChanged trigger writes every keystroke straight back to backTextbox, so
            // the caller's box already holds the text however the window closes.
            var textboxBinding = new Binding
            {
                Path = new PropertyPath("Text"),
                Source = backTextbox,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            
            textBox.SetBinding(TextBox.TextProperty, textboxBinding);
            textBox.MaxLength = backTextbox.MaxLength;
            UpdateBounds(backTextbox);

            this.KeyDown += FloatingTextInputDialog_KeyDown;
            this.Deactivated += FloatingTextInputDialog_Deactivated;

            this.Topmost = true;
            this.ShowInTaskbar = false;
            this.Show();

            SetFocusOnTextBox();

            await Task.Run(async () =>
            {
                while (this.IsVisible)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(50));
                }
            });

            // This is true only when Enter closed the window, and false when it closed through
            // deactivation.
            return closeWithEnter;
        }

        private void FloatingTextInputDialog_Deactivated(object sender, EventArgs e)
        {
            // Only a window that is still visible is closed here; deactivation of a window that is
            // already hidden does nothing.
            if (this.IsVisible)
            {
                this.Close();
                VirtualOperation.GenerateVirtualClick();
            }
        }

        void FloatingTextInputDialog_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter ends input with a true result; other keys reach the TextBox as usual.
            if (e.Key == Key.Enter)
            {
                closeWithEnter = true;
                this.Close();
            }
        }
    }
}
