/*
 * Maps a bound bool to Bold for true and Normal for false, and the parameter "INVERT" swaps the
 * two.
 */
using System.Windows;

namespace ArcTraxEditor.Impl.Views.Converters
{
    /// <summary>
    /// Boolean -> FontWeight変換コンバータ
    /// </summary>
    internal sealed class BooleanToFontWeightConverter : ConverterBase
    {
        protected override object CoreConvert(object value, object parameter)
        {
            // The cast throws on a null or non-bool value.
            var opBool = (bool)value;
            if (parameter != null && parameter.ToString() == "INVERT") { opBool = !opBool; }
            return opBool ? FontWeights.Bold : FontWeights.Normal;
        }
    }
}
