/*
 * Content container that adds a bindable Caption string, empty by default. Its constructor doesn't
 * set DefaultStyleKey, so it keeps ContentControl's theme style unless a style targeting it is
 * applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace ArcTraxEditor.Impl.Views.Controls
{
    /// <summary>
    /// 仕切り枠部品
    /// </summary>
    internal sealed class BlockFrame : ContentControl
    {
        /// <summary>
        /// キャプションテキスト
        /// </summary>
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(BlockFrame), new PropertyMetadata(""));
    }
}
