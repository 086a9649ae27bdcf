/*
 * Binding converter that turns an album's image count into display text. A null count or "0" shows
 * nothing. For en-US the bare number is shown, and every other language appends a space and the
 * PiecePictures resource. For example, 12 under zh-CN gives "12 " followed by that resource's
 * text.
 */
using SyreBex.Common;
using SyreBex.Global;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreBex.Gallery
{
    /// <summary>
    /// 相册图片数量转换
    /// </summary>
    public class ImageCountTextConvert : IValueConverter
    {
        #region hExanValue
        private static ImageCountTextConvert _instance;

        public static ImageCountTextConvert Instance
        {
            get
            {
                return _instance = _instance ?? new ImageCountTextConvert();
            }
        }
        #endregion

        #region "IValueConverter"
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter and culture arguments are ignored, so the output depends only on the
            // count and the user's language setting.
            return GetCount(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public string GetCount(object count)
        {
            if (count == null || count.ToString() == "0")
            {
                return "";
            }
            // This match is exact and case-sensitive, unlike DatePickerTextConvert. A value such
            // as "zh-cn" falls to the default branch, which produces the same text as the zh-CN
            // branch.
            switch (ShareData.UserPropertiesShow.Language)
            {
                case "zh-CN":
                    return count.ToString() + " " + Application.Current.FindResource("PiecePictures");
                case "en-US":
                    return count.ToString();
                default:
                    return count.ToString() + " " + Application.Current.FindResource("PiecePictures");
            }
        }
        #endregion
    }
}
