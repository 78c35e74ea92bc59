/*
 * Converts a motion-wave name string such as "stair" into the one-character code shown as font
 * text, and gives "x" for names not in the map or values that are not strings.
 */
using System.Collections.Generic;
using System.Windows;

namespace ArcTraxEditor.Impl.Views.Converters
{
    /// <summary>
    /// モーションウェーブ Enum -> フォントコード変換コンバータ
    /// </summary>
    internal sealed class MotionWaveToFontCodeConverter : ConverterBase
    {
        protected override object CoreConvert(object value, object parameter)
        {
            // The map is keyed by string, so an enum value bound directly is neither a string nor
            // a sequence of strings and falls through to "x".
            return Converters.DictionaryMatchingConverterCore.Convert(value, fontCodeMap, "x");
        }
        static readonly Dictionary<string, string> fontCodeMap = new Dictionary<string, string>
        {
            { "linear", "o" },
            { "stair", "p" },
            { "corn", "q" },
            { "shuttle", "r" },
            { "random", "s" },
        };
    }
}
