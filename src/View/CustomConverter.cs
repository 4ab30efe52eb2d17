/*
 * Two binding converters: one formats a DateTime as text in the general "G" date/time pattern, the
 * other maps a bool to Visible or Hidden, inverted when the parameter is "msg". On the way back,
 * both return the value unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace DsMonitor.View
{
	/// <summary>
	/// 最終更新日時入力
	/// </summary>
	public class PrinterInfomationWindowUpdateDateConvertor : IValueConverter
	{
		/// <summary>
		/// 表示のとき（DateTime→string）
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			DateTime time = (DateTime)value;
			// The text uses the current thread culture, not the culture argument.
			return time.ToString("G");
		}

		/// <summary>
		/// 変更を Source に伝送するとき
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}

    /// <summary>
    /// 色補正データ可視性入力
    /// </summary>
    public class PrinterInfomationWindowColorDataVisibilityConvertor : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool visible = (bool)value;

            // 未取得メッセージの場合は、情報取得対象が逆になる
            if (parameter.ToString() == "msg")
            {
                visible = !visible;
            }

            // Example: true with parameter "msg" becomes false and gives Hidden, which still
            // reserves the element's layout space.
            return (visible) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }


}
