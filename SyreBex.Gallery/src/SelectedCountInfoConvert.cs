/*
 * Turns a selected-item count into localized text by formatting application resources, using
 * Gallery_HasSelected for counts up to 1 and Gallery_HasSelecteds above. A null value gives null,
 * and conversion back always gives null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreBex.Gallery
{
    public class SelectedCountInfoConvert : IValueConverter
    {

        private static SelectedCountInfoConvert _instance;

        public static SelectedCountInfoConvert Instance
        {
            get { return _instance ?? (_instance = new SelectedCountInfoConvert()); }
        }

        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
           
           
            int count = 0;
            if (value != null)
            {
                int tempCount;
                // A value whose text is not an integer, such as "abc", leaves tempCount at 0 and
                // produces the singular text with 0.
                Int32.TryParse(value.ToString(), out tempCount);
                count = tempCount;
            }
            else
            {
                return null;
            }
            if(count<=1)
            {
                return string.Format(Application.Current.FindResource("Gallery_HasSelected").ToString(), count);
            }
            return string.Format(Application.Current.FindResource("Gallery_HasSelecteds").ToString(), count);
        }

        public object ConvertBack(object value, Type targetType,
                                    object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
