/*
 * Templated control grouping a caption with two untyped context objects, one for a knob and one
 * for a selector, that its style can bind child parts to. Unlike ControlSet and
 * GaugeLevelIndicator, its constructor doesn't set DefaultStyleKey to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace ArcTraxEditor.Impl.Views.Controls
{

    /// <summary>
    /// ノブ表示器部品
    /// </summary>
    internal sealed class KnobSet : Control
    {
        /// <summary>
        /// キャプションテキスト
        /// </summary>
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(KnobSet), new PropertyMetadata(""));

        /// <summary>
        /// ノブ文脈
        /// </summary>
        public object KnobContext { get => GetValue(KnobContextProperty); set => SetValue(KnobContextProperty, value); }
        /// <summary>
        /// Typed as object with a null default, so any view model can be passed and the template
        /// decides how to read it.
        /// </summary>
        public static readonly DependencyProperty KnobContextProperty =
            DependencyProperty.Register("KnobContext", typeof(object), typeof(KnobSet), new PropertyMetadata(null));

        /// <summary>
        /// セレクタ文脈
        /// </summary>
        public object SelectorContext { get => GetValue(SelectorContextProperty); set => SetValue(SelectorContextProperty, value); }
        /// <summary>
        /// Kept apart from KnobContext so the knob and its selector can bind to different sources.
        /// </summary>
        public static readonly DependencyProperty SelectorContextProperty =
            DependencyProperty.Register("SelectorContext", typeof(object), typeof(KnobSet), new PropertyMetadata(null));
    }
}
