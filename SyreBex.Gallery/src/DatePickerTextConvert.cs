/*
 * One-way binding converter for date values whose text starts with four year digits followed by
 * two month digits. With parameter "Year" it returns the year, and otherwise it returns the month
 * formatted for the user's language. For example, 202403 gives "2024" for "Year", and for any
 * other parameter it goes through GetMonth("03").
 */
using SyreBex.Common;
using SyreBex.Global;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreBex.Gallery
{
    public class DatePickerTextConvert : IValueConverter
    {
        #region hExanValue
        private static DatePickerTextConvert _instance;

        public static DatePickerTextConvert Instance
        {
            get
            {
                // Created on first read and reused after that, so XAML can point at one shared
                // instance.
                return _instance = _instance ?? new DatePickerTextConvert();
            }
        }
        #endregion

        #region "IValueConverter"
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // UnsetValue makes the binding fall back to its FallbackValue or default instead
                // of showing text.
                return DependencyProperty.UnsetValue;
            }

            // Text shorter than six characters becomes empty, which also keeps Substring(4, 2)
            // within range.
            if (value.ToString().Length < 6)
            {
                return "";
            }

            if (parameter.ToString().Equals("Year"))
            {
                return value.ToString().Substring(0, 4);
            }

            return GetMonth(value.ToString().Substring(4, 2));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public string GetMonth(string month)
        {
            string result = "月";
            int intMonth = 0;
            // If the text doesn't parse or is 00, intMonth stays 0 and the method returns the bare
            // suffix.
            int.TryParse(month, out intMonth);
            if (intMonth > 0)
            {
                // ToLower makes this match any casing of zh-CN. For "03" this builds "3月", and any
                // other language looks up MONTHS_EN[2].
                if ("zh-cn".Equals(ShareData.UserPropertiesShow.Language.ToLower()))
                {
                    result = intMonth.ToString() + result;
                }
                else
                {
                    result = GlobalConstDescription.MONTHS_EN[intMonth - 1];
                }
            }
            return result;
        }
        #endregion
    }
}
