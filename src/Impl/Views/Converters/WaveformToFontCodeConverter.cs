/*
 * Converts a basic waveform name such as "saw" or "sine" into its one-character font code, with
 * "x" for any name outside the five listed or a non-string value.
 */
using System.Collections.Generic;
using System.Windows;

namespace ArcTraxEditor.Impl.Views.Converters
{
    /// <summary>
    /// 基本波形Enum -> フォントコード変換コンバータ
    /// </summary>
    internal sealed class WaveformToFontCodeConverter : ConverterBase
    {
        protected override object CoreConvert(object value, object parameter)
        {
            // A sequence of names yields a sequence of codes, each looked up the same way.
            return Converters.DictionaryMatchingConverterCore.Convert(value, fontCodeMap, "x");
        }
        static readonly Dictionary<string, string> fontCodeMap = new Dictionary<string, string>
        {
            { "saw", "a" },
            { "rect", "b" },
            { "tri", "c" },
            { "sine", "d" },
            { "noise", "e" },
        };
    }
}
