/*
 * Builds a trace ID from a base type code, the client code, a seconds timestamp from TimeHelper
 * and an 8-digit random string. The base type comes from an attribute on the enum value when one
 * can be read. Otherwise the enum's own integer value is used. For example, base type 301 gives
 * "00301_11_" followed by the time and random parts.
 */
using System;
using SyreBex.Common.Enum;

namespace SyreBex.Utils.Helpers
{
    public class TraceIdHelper
    {

        private static string _clientype = "11";//默认windows

        /// <summary>
        /// 获取日志上传的TraceId
        /// traceid的组成为：上云行为类型_客户端类型_时间戳(10位整型)_随机8位整型(取值范围[10000000,99999999])
        /// </summary>
        /// <param name="upLogType"></param>
        /// <returns></returns>
        public static string GetTraceId<TLogType>(TLogType upLogType) where TLogType : struct
        {
            string traceid = null;
            long timestamp = TimeHelper.ConvertDateTimeToInt(DateTime.Now);//当前时间 
            string theRandom = RandomHelper.GetRandom(8);
            // This unboxing cast needs an int-based enum, and a non-enum struct makes
            // Enum.ToObject throw. Both of these happen outside the try.
            var baseType = (int)Enum.ToObject(typeof(TLogType), upLogType);
            try
            {
                if (upLogType is UpLogType)
                {
                    var baseAtt = AttributesHelper<global::SyreBex.Common.Enum.BaseCmdType>.GetCommonType(upLogType);
                    if (baseAtt != null)
                    {
                        baseType = (int)baseAtt.BaseType;
                    }
                }
                else
                {
                    // If this lookup throws, the catch logs the exception and the enum's own value
                    // is kept.
                    baseType = (int)AttributesHelper<global::SyreBex.Common.Enum.OperateEventAttribute>.GetCommonType(upLogType).BaseType;
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            finally
            {
                // A base type of 0 leaves traceid null, and the caller receives null.
                if (baseType != 0)
                    traceid = baseType.ToString().PadLeft(5, '0') + "_" + _clientype + "_" + timestamp + "_" + theRandom;
                else
                    LogHelper.WriteErrorLog("traceid error!");
            }
            return traceid;
        }
    }
}
