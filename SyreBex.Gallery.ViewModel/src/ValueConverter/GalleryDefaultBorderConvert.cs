/*
 * Turns a selection flag into a border thickness: true gives a uniform 2 px, and false, null or
 * any non-bool value gives none.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreBex.Gallery.ViewModel.ValueConverter
{
    /// <summary>
    /// 缩略图边框：选中(true)时 2 像素边框，否则无边框
    /// </summary>
    public class GalleryDefaultBorderConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool selected && selected ? new Thickness(2) : new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: UnsetValue tells the binding that no value was produced.
            return DependencyProperty.UnsetValue;
        }
    }
}
