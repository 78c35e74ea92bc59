/*
 * Maps a bound bool to Visible when true and to an off state when false. The parameter can pick
 * that off state or invert the input.
 */
using System;
using System.Windows;

namespace ArcTraxEditor.Impl.Views.Converters
{
    /// <summary>
    /// Boolean -> Visibility変換コンバータ
    /// </summary>
    internal sealed class BooleanToVisibilityConverter : ConverterBase
    {
        /// <summary>
        /// 状態が取得できない場合はコチラ
        /// </summary>
        public Visibility OffVisibility { get; set; } = Visibility.Collapsed;

        protected override object CoreConvert(object value, object parameter)
        {
            // Null maps straight to OffVisibility, whatever the parameter is.
            if (value == null) { return OffVisibility; }
            if (value.GetType() != typeof(bool)) { throw new Exception("invalid type @ BooleanToVisiblityConverter"); }

            var off = OffVisibility;
            // The parameter is a single string, so COLLAPSED, HIDDEN and INVERT can't be combined;
            // with INVERT the off state stays OffVisibility.
            if (parameter != null)
            {
                if (parameter.ToString() == "COLLAPSED") { off = Visibility.Collapsed; }
                else if (parameter.ToString() == "HIDDEN") { off = Visibility.Hidden; }
            }
            var opBool = (bool)value;
            // Example: true with "INVERT" becomes false and returns the off state.
            if (parameter != null && parameter.ToString() == "INVERT") { opBool = !opBool; }
            return opBool ? Visibility.Visible : off;
        }
    }
}
