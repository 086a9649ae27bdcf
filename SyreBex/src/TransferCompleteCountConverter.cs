/*
 * Turns a transfer-complete count into a Visibility for WPF bindings, using one shared instance
 * created on first access. The converter parameter picks which case shows:
 * "Transfer_Complete_Content" is visible for counts of one or less, and any other parameter is
 * visible for counts above one. Any exception is logged and yields Collapsed, and converting back
 * always gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Ink;
using SyreBex.Utils.Helpers;

namespace SyreBex
{
    /// <summary>
    /// TransferCompleteCountConverter
    /// </summary>
    public class TransferCompleteCountConverter : IValueConverter
    {
        private static TransferCompleteCountConverter _instance;

        static TransferCompleteCountConverter()
        {

        }

        private TransferCompleteCountConverter()
        {

        }

        public static TransferCompleteCountConverter Instance => _instance ?? (_instance = new TransferCompleteCountConverter());

        /// <summary>
        /// Convert
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (string.IsNullOrEmpty(value.ToString()))
                    return Visibility.Collapsed;

                int transferCompleteCount = 0;
                // A value that fails to parse leaves the count at 0, so "abc" counts as zero.
                int.TryParse(value.ToString() ?? "", out transferCompleteCount);
                if (parameter.ToString() == "Transfer_Complete_Content")
                {
                    // For example, "1" gives Visible here and "2" gives Collapsed, while the other
                    // branch returns the opposite.
                    return transferCompleteCount <= 1 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    return transferCompleteCount > 1 ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch(Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Visibility.Collapsed;
        }
    }
}
