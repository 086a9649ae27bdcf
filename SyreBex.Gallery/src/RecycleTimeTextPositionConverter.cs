/*
 * Multi-value converter that turns two numeric bindings into a horizontal position for a text
 * element, using the converter parameter to choose the formula. A single shared instance is
 * created on first access to Instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreBex.Utils.Helpers;

namespace SyreBex.Gallery
{
    public class RecycleTimeTextPositionConverter : IMultiValueConverter
    {
        private static RecycleTimeTextPositionConverter _instance;

        static RecycleTimeTextPositionConverter()
        {
        }

        private RecycleTimeTextPositionConverter()
        {
        }

        public static RecycleTimeTextPositionConverter Instance
        {
            get { return _instance ?? (_instance = new RecycleTimeTextPositionConverter()); }
        }

        /// <summary>
        /// With parameter "left", values are a container width and a text width, and the result
        /// centres the text: 300 and 100 give 100. Any other non-empty parameter treats values[0]
        /// as a left margin: 40 and 100 give 70, and a text width of 0 gives the margin minus 2,
        /// here 38. A value that fails to parse counts as 0. An empty parameter, or an exception
        /// that is logged, gives null.
        /// </summary>
        public object Convert(object[] values, Type targetType,
                              object parameter, CultureInfo culture)
        {
           
            try
            {
                if (!string.IsNullOrEmpty(parameter.ToString()))
                {
                    if (parameter.ToString().Equals("left"))
                    {
                        double actuaWidth = 0, textWidth = 0;
                        double.TryParse(values[0].ToString() ?? "", out actuaWidth);
                        double.TryParse(values[1].ToString() ?? "", out textWidth);

                        var left = (actuaWidth - textWidth)/2;
                        return left;

                    }
                    else
                    {
                        double leftMargin = 0, textWidth = 0;
                        double.TryParse(values[0].ToString() ?? "", out leftMargin);
                        double.TryParse(values[1].ToString() ?? "", out textWidth);

                        if (textWidth > 0)
                        {
                            var left = (leftMargin + textWidth)/2;
                            return left;
                        }
                        else
                        {
                            return leftMargin - 2;
                        }

                    }

                }


            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns the pieces of the string split on spaces as the array, whatever targetTypes
        /// holds.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes,
                                    object parameter, CultureInfo culture)
        {
            object[] result = new object[1];

            string[] tempArray = ((string)value).Split(' ');
            result = tempArray;
            return result;
        }
    }
}
