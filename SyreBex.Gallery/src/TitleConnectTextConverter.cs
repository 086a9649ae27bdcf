/*
 * Builds a summary text from a picture count and a video count. Each nonzero count is formatted
 * with "N0" and followed by a singular resource when it is exactly 1, or by a plural resource
 * otherwise. When both counts are nonzero, the two parts are joined by the AboutWindow_Add
 * resource, and when both are 0 the text is empty. A single shared instance is created on first
 * access to Instance, and ConvertBack splits the text on spaces.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreBex.Utils.Helpers;
using System.Windows;

namespace SyreBex.Gallery
{
    public class TitleConnectTextConverter : IMultiValueConverter
    {
        private static TitleConnectTextConverter _instance;

        static TitleConnectTextConverter()
        {
        }

        private TitleConnectTextConverter()
        {
        }

        public static TitleConnectTextConverter Instance
        {
            get { return _instance ?? (_instance = new TitleConnectTextConverter()); }
        }

        public object Convert(object[] values, Type targetType,
                              object parameter, CultureInfo culture)
        {
            string enmPread = null;
            try
            {
                // Both values are unboxed directly, so each must be a boxed Int32; anything else
                // throws, the exception is logged, and null is returned.
                Int32 pictureCount = (Int32)values[0];
                Int32 videoCount = (Int32)values[1];

                // Only videos: 0 pictures and 5 videos give "5 " followed by
                // Gallery_VideoCountTitles. "N0" uses the current culture's grouping, so 1234 may
                // appear as "1,234".
                if (pictureCount == 0 && videoCount != 0)
                {
                    if (videoCount > 1)
                    {
                        enmPread = videoCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_VideoCountTitles");
                        return enmPread;
                    }
                    else
                    {
                        enmPread = videoCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_VideoCountTitle");
                        return enmPread;
                    }
                }
                else if (pictureCount != 0 && videoCount == 0)
                {
                    // The plural is chosen only by "> 1", so a count of 1, or a negative count,
                    // takes the singular resource.
                    if (pictureCount > 1)
                    {
                        enmPread = pictureCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_ImageCountTitles");
                        return enmPread;
                    }
                    else
                    {
                        enmPread = pictureCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_ImageCountTitle");
                        return enmPread;
                    }
                }
                else if (pictureCount == 0 && videoCount == 0)
                {
                    // With nothing to count the title is empty rather than "0" plus a resource.
                    enmPread = string.Empty;
                    return enmPread;
                }
                else if (pictureCount != 0 && videoCount != 0)
                {
                    // Each count picks its own form: 1 picture and 3 videos give "1 ",
                    // Gallery_ImageCountTitle, AboutWindow_Add, "3 " and Gallery_VideoCountTitles,
                    // with spaces between them.
                    if (pictureCount == 1 && videoCount == 1)
                    {
                        enmPread = pictureCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_ImageCountTitle") + " " + Application.Current.FindResource("AboutWindow_Add") + " " + videoCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_VideoCountTitle");
                        return enmPread;
                    }
                    else if (pictureCount == 1 && videoCount > 1)
                    {
                        enmPread = pictureCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_ImageCountTitle") + " " + Application.Current.FindResource("AboutWindow_Add") + " " + videoCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_VideoCountTitles");
                        return enmPread;
                    }
                    else if (pictureCount > 1 && videoCount == 1)
                    {
                        enmPread = pictureCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_ImageCountTitles") + " " + Application.Current.FindResource("AboutWindow_Add") + " " + videoCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_VideoCountTitle");
                        return enmPread;
                    }
                    else
                    {
                        enmPread = pictureCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_ImageCountTitles") + " " + Application.Current.FindResource("AboutWindow_Add") + " " + videoCount.ToString("N0") + " " + Application.Current.FindResource("Gallery_VideoCountTitles");
                        return enmPread;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }

            // Every branch above returns, so this line is reached only after an exception, and
            // enmPread is still null here.
            return enmPread;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
                                    object parameter, CultureInfo culture)
        {
            object[] result = new object[1];
         
            // Splitting on spaces also separates the words inside resource texts, so the array
            // length depends on them.
            string[] tempArray = ((string)value).Split(' ');
            result = tempArray;
            return result;
        }
    }
}
