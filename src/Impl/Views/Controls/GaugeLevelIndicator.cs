/*
 * Templated level gauge that exposes a bindable double Value, 0.0 by default, for its style to
 * draw.
 */
using System.Windows;
using System.Windows.Controls;

namespace ArcTraxEditor.Impl.Views.Controls
{
    /// <summary>
    /// ゲージレベル表示器コントロール
    /// </summary>
    internal sealed class GaugeLevelIndicator : Control
    {
        /// <summary>
        /// 任意の値 (0.0 - 1.0)
        /// </summary>
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        /// <summary>
        /// Nothing clamps or coerces Value, so the 0.0 to 1.0 range is kept only by whoever sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(GaugeLevelIndicator), new PropertyMetadata(0.0));

        public GaugeLevelIndicator() { DefaultStyleKey = typeof(GaugeLevelIndicator); }
    }

}
