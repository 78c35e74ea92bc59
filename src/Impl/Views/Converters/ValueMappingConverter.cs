/*
 * Rescales a numeric bound value from a source range to a destination range. Both ranges come from
 * the parameter as four space-separated numbers: source low, source high, destination low,
 * destination high.
 */
using ArcTraxEditor.Common.Base;
using System;
using System.Windows;

namespace ArcTraxEditor.Impl.Views.Converters
{
    /// <summary>
    /// 値マッピング変換コンバータ
    /// </summary>
    internal sealed class ValueMappingConverter : ConverterBase
    {
        protected override object CoreConvert(object value, object parameter)
        {
            // The value goes through ToString and double.Parse, so any value whose text parses as
            // a number is accepted.
            var sVal = double.Parse(value.ToString());

            var param = (parameter as string).Split(' ');
            var sLow = double.Parse(param[0]);
            var sHigh = double.Parse(param[1]);
            var dLow = double.Parse(param[2]);
            var dHigh = double.Parse(param[3]);

            return Nums.VMap(sVal, sLow, sHigh, dLow, dHigh, false);

        }
    }
}
