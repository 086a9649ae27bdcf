/*
 * Maps a bound value to Visibility. Null gives Visible, and any other value, an empty string
 * included, gives Collapsed. ConvertBack returns null. Instance lazily creates one shared
 * converter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreBex.Gallery
{
    /// <summary>
    ///     为空显示图片路径，为null显示默认图片
    /// </summary>
    public class SetAlbumCoverImageVisibility : IValueConverter
    {
        private static SetAlbumCoverImageVisibility _instance;

        public static SetAlbumCoverImageVisibility Instance => _instance ?? (_instance = new SetAlbumCoverImageVisibility());

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
