/*
 * Formats numbers for display: byte counts as text with B, KB, MB or GB, doubles with a thousands
 * comma, and bytes as hex, and reads a timestamp out of a string dictionary. The three file-size
 * formatters differ in their step-up rule and rounding. HumanReadableFilesize and
 * HumanReadFilesize step up at 1024, and CloudSpaceFilesize steps up once the value exceeds 900.
 * HumanReadFilesize and CloudSpaceFilesize hand values above 999 to ConvertDouble for the comma.
 * Each formatter returns a fixed fallback string if anything throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreBex.Utils.Helpers
{
    public class ConvertHelper
    {
        /// <summary>
        /// 将文件大小转换为可读性文本
        /// </summary>
        /// <param name="decimalDigits">保留小数点</param>
        /// <returns></returns>
        public static string HumanReadableFilesize(
            double size,
            int decimalDigits = 1,
            bool isCompleteTransferFileSize = false,
            bool isAlbumDisplayPrompty = false)
        {
            try
            {
                string[] sizes = new[] { "B", "KB", "MB", "GB" };
                double mod = 1024.0;
                int i = 0;
                // The loop divides by 1024 for each unit step and stops at GB, so very large
                // values stay in GB. Zero and negative sizes never enter the loop and stay in B.
                while (size >= mod)
                {
                    if (i >= 3)
                        break;
                    size = size / mod;
                    i++;
                }
                // With more than one decimal digit, B and KB values are forced into MB. For
                // example, 2048 bytes becomes 2 KB in the loop, is then divided again to 0.00195,
                // and prints as "0.00 MB". Values of zero or less print in B.
                if (decimalDigits > 1)
                {
                    if (size > 0)
                    {
                        if (i == 0)
                        {
                            size = size / mod / mod;
                            return size.ToString("F" + decimalDigits.ToString()) + " " + sizes[2];
                        }
                        else if (i == 1)
                        {
                            size = size / mod;
                            return size.ToString("F" + decimalDigits.ToString()) + " " + sizes[2];
                        }
                        else
                        {
                            return size.ToString("F" + decimalDigits.ToString()) + " " + sizes[i];
                        }
                    }
                    else
                    {
                        return size.ToString("F" + decimalDigits.ToString()) + " " + sizes[0];
                    }
                }
                else
                {
                    if (isCompleteTransferFileSize)
                    {
                        // This truncates to one decimal instead of rounding and puts no space
                        // before the unit, so 2000 bytes (1.953125 KB) gives "1.9KB".
                        return Math.Truncate(size * 10) / 10 + sizes[i];
                    }
                    else if (isAlbumDisplayPrompty)
                    {
                        // This keeps one digit after the first '.' without rounding, so 1.953125
                        // KB gives "1.9 KB". The text comes from size.ToString() in the current
                        // culture, and without a '.' in it the full text is returned.
                        if (size.ToString().Contains('.'))
                        {
                            return size.ToString().Substring(0, size.ToString().IndexOf('.') + 2) + " " + sizes[i];
                        }
                        else
                        {
                            return size.ToString() + " " + sizes[i];
                        }
                    }
                    else
                    {
                        // Math.Round rounds midpoints to even by default, and 1.953125 KB prints
                        // as "2 KB".
                        return Math.Round(size, 1) + " " + sizes[i];
                    }
                }
            }
            catch
            {
                // Any exception falls back to "0 KB".
                return "0 KB";
            }
        }
        /// <summary>  
        /// double保留2位小数,如果是真才加逗号
        /// </summary>  
        /// <param name="size">数值</param>  
        /// <returns>返回任意值字符串</returns> 
        public static string ConvertDouble(double size)
        {
            string[] extents = size.ToString().Split('.');
            string strDigits = "";    //保存三位数中的数字的变量 
            if (Math.Abs(size) < 1000)
            {
                strDigits = size.ToString();
            }
            else
            {
                // Only one comma is ever inserted, between the thousands and the last three
                // integer digits. For example, 12345.67 gives "12,345.67", and 1234567 gives
                // "1234,567".
                strDigits = extents[0].ToString().Substring(extents[0].ToString().Length - 3, 3);
            }
            // The cast truncates toward zero, so for |size| below 1000 i is 0 and the plain
            // ToString text is returned unchanged.
            int i = (int)size / 1000;
            if (Math.Abs(i) > 0)
            {
                if (extents.Length > 1)
                {
                    strDigits = i.ToString() + "," + strDigits + "." + extents[1];
                }
                else
                {
                    strDigits = i.ToString() + "," + strDigits;
                }
            }
            return strDigits;
        }
        /// <summary>
        /// 将文件大小转换为可读性文本，异常时展示0 B
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string HumanReadFilesize(double size)
        {
            try
            {
                string[] sizes = new[] { "B", "KB", "MB", "GB" };
                double mod = 1024.0;
                int i = 0;
                while (size >= mod)
                {
                    if (i >= 3)
                        break;
                    size = size / mod;
                    i++;
                }
                // Values from 1000 up to 1023 in B, KB or MB, and any value of 1000 or more in GB,
                // get a comma, for example 1000 bytes gives "1,000 B". Other values are rounded to
                // two decimals.
                if (size > 999)
                {
                    return ConvertHelper.ConvertDouble(Math.Round(Convert.ToDouble(size.ToString()), 2)) + " " + sizes[i];
                }
                else
                {
                    return Math.Round(Convert.ToDouble(size.ToString()), 2) + " " + sizes[i];
                }
            }
            catch
            { return "0 B"; }
        }
        /// <summary>
        /// 将文件大小转换为可读性文本，异常时展示0 B
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string CloudSpaceFilesize(double size)
        {
            try
            {
                string[] sizes = new[] { "B", "KB", "MB", "GB" };
                int i = 0;
                double lsize = size;
                int mod = 1024;
                // The value moves up a unit as soon as it exceeds 900 in the current unit, at most
                // three times. For example, 950 bytes becomes 0.927 KB and prints as "0.93 KB".
                if (lsize > 900)
                {
                    i = 1;
                    lsize = lsize / mod;
                }

                if (lsize > 900)
                {
                    i = 2;
                    lsize = lsize / mod;
                }
                if (lsize > 900)
                {
                    i = 3;
                    lsize = lsize / mod;
                }
                // Because each smaller unit above 900 is stepped up, a value above 999 can only
                // remain in GB, for example 2000 GB prints as "2,000 GB".
                if (lsize > 999)
                {

                    lsize = Math.Round(Convert.ToDouble(lsize.ToString()), 2);
                    return ConvertHelper.ConvertDouble(lsize) + " " + sizes[i];
                }
                else
                {
                    lsize = Convert.ToDouble(lsize.ToString());
                    return Math.Round(lsize, 2) + " " + sizes[i];
                }
            }
            catch
            { return "0 B"; }
        }
        /// <summary>
        /// 字节数组转16进制字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteToHexString(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each byte becomes two uppercase hex digits; a null array gives an empty
                    // string.
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }
        public static long GetFirstUpdateTime(Dictionary<string, string> expand, long createTime)
        {
            if (null == expand)
            {
                return createTime;
            }
            else
            {
                if (expand.ContainsKey("first_update_time"))
                {
                    var timeStr = expand["first_update_time"];
                    if (String.IsNullOrEmpty(timeStr))
                    {
                        return createTime;
                    }
                    else
                    {
                        long lTimeStr;
                        long.TryParse(timeStr ?? "", out lTimeStr);
                        // TryParse leaves lTimeStr at 0 for text that isn't a valid long, so
                        // unparseable text returns 0, not createTime.
                        return lTimeStr;
                    }
                }
                else
                {
                    return createTime;
                }
            }
        }
    }
}
