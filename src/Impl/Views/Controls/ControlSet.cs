/*
 * Templated control that only carries a bindable Caption string, empty by default, and takes its
 * visuals from the theme style found through DefaultStyleKey.
 */
using System.Windows;
using System.Windows.Controls;

namespace ArcTraxEditor.Impl.Views.Controls
{

    /// <summary>
    /// 個別コントロール部品
    /// </summary>
    internal sealed class ControlSet : Control
    {
        public ControlSet() { DefaultStyleKey = typeof(ControlSet); }

        /// <summary>
        /// キャプションテキスト
        /// </summary>
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        /// <summary>
        /// Registered with ControlSet as owner, so it is a separate property from other controls'
        /// Caption despite the same name.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(ControlSet), new PropertyMetadata(""));
    }
}
