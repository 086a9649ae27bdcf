/*
 * Static helpers for Unix-epoch timestamps, a wait duration bounded by a 06:30 local-time cutoff,
 * and null-or-empty checks for byte arrays and strings. Every member is stateless and reads only
 * the system clock or its argument.
 */
using System;

namespace PushProxy
{
    class BaseHelper
    {
        private const int LIMIT_TIME_END_HOURS = 6;
        private const int LIMIT_TIME_END_MINUTE = 30;
        /// <summary>
        /// 获取毫秒级时间戳,1970年之后流逝的毫秒数,即System.currentTimeMillis()
        /// </summary>
        /// <returns></returns>
        public static long GetTimesStampMilliseconds()
        {
            // Subtracting the 1970-01-01 epoch from UtcNow gives elapsed Unix time, and the cast
            // drops any fractional millisecond.
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        /// <summary>
        /// 获取秒级时间戳，1970年之后流逝的秒数。
        /// </summary>
        /// <returns></returns>
        public static Int64 GetTimesStampSeconds()
        {
            return (Int64)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// 计算睡眠时间。
        /// </summary>
        /// <returns></returns>
        public static long getLimitDuration()
        {
            // Returns the seconds from now until 06:30 local time, or 0 from 06:00 onward. At
            // 04:10 it gives (2 × 3,600,000 + 20 × 60,000) / 1000 = 8400. At 05:50 the minute term
            // is negative, giving (3,600,000 − 1,200,000) / 1000 = 2400. Hour and minute come from
            // two separate DateTime.Now reads.
            int currentHour = DateTime.Now.Hour;
            int currentMinute = DateTime.Now.Minute;
            if (currentHour >= LIMIT_TIME_END_HOURS)
            {
                return 0L;
            }
            return ((LIMIT_TIME_END_HOURS - currentHour) * TimeBasic.HOUR
                    + (LIMIT_TIME_END_MINUTE - currentMinute) * TimeBasic.MINUTES) / TimeBasic.SECONDS;
        }

        /// <summary>
        /// byte[]是否合法
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static bool IsByteArrayValid(byte[] parameter)
        {
            if (parameter == null || parameter.Length == 0)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 是否是有效的字符串。
        /// </summary>
        /// <param name="parameter">需判断的字符串</param>
        /// <returns></returns>
        public static bool IsStringValid(string parameter)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                return false;
            }
            return true;
        }

    }

}
