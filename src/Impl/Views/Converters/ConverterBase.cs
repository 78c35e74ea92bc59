/*
 * Base for the view converters: IValueConverter's Convert and ConvertBack drop the target type and
 * culture and forward only value and parameter to CoreConvert and CoreConvertBack. Those throw
 * NotSupportedException unless a subclass overrides them. It also offers helpers that check a
 * value's type and split a string parameter into a fixed number of parts, throwing when either
 * check fails.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ArcTraxEditor.Impl.Views.Converters
{
    /// <summary>
    /// 変換器プロトタイプ
    /// </summary>
    internal class ConverterBase : IValueConverter
    {
        /// <summary>
        /// 変換処理実行実体
        /// </summary>
        protected virtual object CoreConvert(object value, object parameter) { throw new NotSupportedException(); }

        /// <summary>
        /// パラメータと一致する場合の逆順変換実行実体
        /// </summary>
        protected virtual object CoreConvertBack(object value, object parameter) { throw new NotSupportedException(); }

        /// <summary>
        /// 値を指定シーケンスに変換する
        /// </summary>
        /// <param name="o">文字列シーケンス</param>
        /// <param name="n">シーケンス数</param>
        /// <param name="sep">区切り文字</param>
        /// <returns>分解されたシーケンス</returns>
        protected string[] GetStrParams(object o, int n, char sep = ' ')
        {
            // Example: "0 1 2" with n of 3 gives three parts, and with n of 2 it throws; Split
            // keeps empty entries, so a doubled separator adds a part.
            var param = GetCasted<string>(o).Split(sep);
            if (param.Length != n) { throw new Exception("ivalid string parameter count @ " + GetType() + "," + n + "," + param.Length); }
            return param;
        }

        /// <summary>
        /// 型キャストをする
        /// </summary>
        protected T GetCasted<T>(object o)
        {
            // A null o fails the is test, and then o.GetType() in the message throws
            // NullReferenceException instead of this exception.
            if (!(o is T)) { throw new Exception("invalid data type @ " + GetType() + "," + typeof(T) + ", " + o.GetType()); }
            return (T)o;
        }


        #region IValueConverter メンバー

        /// <summary>
        /// Culture is not passed on, so subclasses that call double.Parse use the current thread
        /// culture.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) { return CoreConvert(value, parameter); }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { return CoreConvertBack(value, parameter); }

        #endregion

    }
}
