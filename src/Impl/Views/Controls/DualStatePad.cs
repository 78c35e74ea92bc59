/*
 * Content control holding a bindable on/off State, false by default, for its style to render
 * alongside its content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ArcTraxEditor.Impl.Views.Controls
{
    /// <summary>
    /// 二状態スイッチ
    /// </summary>
    public sealed class DualStatePad : ContentControl
    {
        public DualStatePad() { DefaultStyleKey = typeof(DualStatePad); }

        /// <summary>
        /// オン/オフ
        /// </summary>
        public bool State { get => (bool)GetValue(StateProperty); set => SetValue(StateProperty, value); }
        /// <summary>
        /// Nothing here changes State on click; it changes only through a binding or a setter.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(bool), typeof(DualStatePad), new PropertyMetadata(false));
    }
}
