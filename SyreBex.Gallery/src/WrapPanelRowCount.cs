/*
 * Multi-value converter that returns how many items fit across a width, as the unrounded double
 * ActualWidth / ItemWidth. With three values the third is ignored. With four, a fourth value of
 * true adds 24 to the item width. A single shared instance is created on first access to Instance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyreBex.Gallery
{
    public class WrapPanelRowCount : IMultiValueConverter
    {
        private static WrapPanelRowCount _instance;

        public static WrapPanelRowCount Instance
        {
            get { return _instance ?? (_instance = new WrapPanelRowCount()); }
        }

        public object Convert(object[] value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            double actualWidth = 0;
            double itemWidth = 0;
            bool descriptionVisible = false;
            if (value != null)
            {
                if (value.Count() == 3)
                {
                    //ActualWidth
                    if (double.TryParse(value[0].ToString() ?? "", out actualWidth))
                    {
                        //ItemWidth
                        if (double.TryParse(value[1].ToString()??"", out itemWidth))
                        {
                            // For example, 1000 and 200 give 5.0. Double division does not throw,
                            // so an item width of 0 gives infinity.
                            return (actualWidth/itemWidth);
                        }
                    }
                }

                if (value.Count() == 4)
                {
                    //ActualWidth
                    if (double.TryParse(value[0].ToString() ?? "", out actualWidth))
                    {
                        //ItemWidth
                        if (double.TryParse(value[1].ToString() ?? "", out itemWidth))
                        {
                            //is visble Description
                            if (bool.TryParse(value[3].ToString() ?? "", out descriptionVisible))
                            {
                                if (descriptionVisible)
                                {
                                    // With the description shown, 1000 and 200 give 1000 / 224,
                                    // about 4.46.
                                    return (actualWidth / (itemWidth+24));
                                }

                                return (actualWidth/itemWidth);
                            }

                        }
                    }
                }
            }
      
            // A null array, any count other than 3 or 4, or a value that does not parse gives 0;
            // this includes DependencyProperty.UnsetValue entries, whose text is not a number.
            return 0;

        }

        public object[] ConvertBack(object value, Type[] targetTypes,
                                    object parameter, CultureInfo culture)
        {
            // Every target gets UnsetValue, so a two-way binding never writes back to its sources.
            return targetTypes.Select(t => DependencyProperty.UnsetValue).ToArray();
        }
    }
}
