/*
 * Exposes only the Left part of a Thickness as a double for one-way bindings, e.g.
 * Thickness(12,0,0,0) gives 12; converting back yields UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreBex.Gallery
{
    public class ThicknessToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Thickness) value).Left;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
                return DependencyProperty.UnsetValue; 
        }
    }
}
