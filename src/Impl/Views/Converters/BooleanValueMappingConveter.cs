/*
 * Picks one of two numbers from the parameter string by a bound bool: the first for false, the
 * second for true.
 */
using ArcTraxEditor.Common.Base;
using System;
using System.Windows;

namespace ArcTraxEditor.Impl.Views.Converters
{

    /// <summary>
    /// 定義ブール値マッピング変換コンバータ
    /// </summary>
    internal sealed class BooleanValueMappingConveter : ConverterBase
    {
        protected override object CoreConvert(object value, object parameter)
        {
            // bool.Parse on the value's text accepts a bool or strings like "True" or "false"; any
            // other text throws.
            var sVal = bool.Parse(value.ToString());

            var param = (parameter as string).Split(' ');
            var dLow = double.Parse(param[0]);
            var dHigh = double.Parse(param[1]);

            // Example: parameter "0.3 1" with true returns 1.0, with false 0.3.
            return sVal ? dHigh : dLow;

        }
    }

}
