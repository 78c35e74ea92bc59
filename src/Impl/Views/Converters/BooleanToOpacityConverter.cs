/*
 * Maps a bound bool to opacity 1.0 when true and 0.0 when false, and a parameter of "INVERT" flips
 * the input first.
 */
namespace ArcTraxEditor.Impl.Views.Converters
{
    /// <summary>
    /// Boolean -> Opacity変換コンバータ
    /// </summary>
    internal sealed class BooleanToOpacityConverter : ConverterBase
    {
        protected override object CoreConvert(object value, object parameter)
        {
            var opBool = (bool)value;
            if (parameter != null && parameter.ToString() == "INVERT") { opBool = !opBool; }
            return opBool ? 1.0 : 0.0;
        }
    }
}
