/*
 * Maps a progress fraction to a sweep angle in degrees for a binding: 0.25 becomes 90, any value
 * at or above 1 is held at 360, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyreBex.Gallery
{
    public class PercentToAngleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var percent = System.Convert.ToDouble(value);
            if (percent >= 1)
                return 360d;

            return percent*360;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
