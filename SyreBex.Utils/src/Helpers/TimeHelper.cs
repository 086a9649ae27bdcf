using System;

namespace SyreBex.Utils.Helpers
{

    /// <summary>
    /// this class is for time change function
    /// </summary>
    public class TimeHelper
    {


        /// <summary>
        /// Returned by GetDateText when conversion throws. It has the same yyyyMMdd form as normal
        /// results.
        /// </summary>
        public const int ShortOriginTimeStamp = 19700101;

        /// <summary>
        /// 获取当前时间到1970的总时间
        /// </summary>
        /// <returns></returns>
        public static long GetTimeStamp(DateTime time)
        {
            // The epoch here is 1970-01-01 08:00 in time's own clock, and the result is in
            // milliseconds.
            TimeSpan ts = time - new DateTime(1970, 1, 1, 8, 0, 0);
            return (long)ts.TotalMilliseconds;
        }

        /// <summary>
        /// convert DateTime to int，lose 8 hour
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static long ConvertDateTimeToInt(DateTime time)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            // 10,000,000 ticks per second, so this is whole seconds since the local-time epoch.
            // ConvertDateTimeToLong divides by 10,000 for milliseconds.
            long t = (time.Ticks - startTime.Ticks) / 10000000;
            return t;
        }

        /// <summary>
        /// convert DateTime to long，lose 8 hour
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static long ConvertDateTimeToLong(DateTime time)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            long t = (time.Ticks - startTime.Ticks) / 10000;
            return t;
        }

        /// <summary>
        /// Convert date to  date
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static DateTime ConvertStringToDateTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending "0000" multiplies milliseconds by 10,000 to get ticks: "1500" becomes
            // 15000000 ticks, that is 1.5 s. Non-numeric input throws.
            long lTime = long.Parse(timeStamp + "0000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        /// <summary>
        /// 判断指定值是否在当前时间上下浮动
        /// </summary>
        /// <param name="time">秒</param>
        /// <param name="interval">分钟</param>
        /// <returns></returns>
        public static bool IsTime(long time, double interval)
        {
            var dt = GetDateTimeFrom1970Ticks(time);
            var upTime = DateTime.Now.AddMinutes(interval);
            var lowTime = DateTime.Now.AddMinutes(-interval);
            if (dt > lowTime && dt < upTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据秒获取时间
        /// </summary>
        /// <param name="curSeconds"></param>
        /// <returns></returns>
        public static DateTime GetDateTimeFrom1970Ticks(long curSeconds)
        {
            var dt = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return dt.AddSeconds(curSeconds);
        }

        /// <summary>
        /// Convert a time stamp to format: yyyyMMdd
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static int GetDateText(long date)
        {
            try
            {
                DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));//当地时区  
                DateTime dateTimeEnd = dateTimeStart.AddMilliseconds(date);
                // A failed parse returns 0. Out-of-range milliseconds throw and return
                // ShortOriginTimeStamp instead.
                int.TryParse(dateTimeEnd.ToString("yyyyMMdd"), out int time_24);
                return time_24;
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e.Message + " time:" + date);
                return ShortOriginTimeStamp;
            }
        }
    }
}
