using log4net;
using SyreBex.Common.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 日志帮助类（log4net）
    /// Each kind of log goes to its own logger: TraceLog, ErrorLog, DebugLog, SyncLog, NetLog and
    /// PushLog, so the log4net configuration (the client's embedded SyreBex.Log4net.config) routes
    /// them to files. Nothing is written until log4net is configured.
    /// </summary>
    public class LogHelper
    {
        #region private members

        private static readonly ILog TraceLogger = LogManager.GetLogger("TraceLog");
        private static readonly ILog ErrorLogger = LogManager.GetLogger("ErrorLog");
        private static readonly ILog DebugLogger = LogManager.GetLogger("DebugLog");
        private static readonly ILog SyncLogger = LogManager.GetLogger("SyncLog");
        private static readonly ILog NetLogger = LogManager.GetLogger("NetLog");
        private static readonly ILog PushLogger = LogManager.GetLogger("PushLog");

        #endregion

        #region 错误日志

        /// <summary>
        /// 写错误日志
        /// </summary>
        public static void WriteErrorLog(string msg)
        {
            ErrorLogger.Error(msg);
        }

        /// <summary>
        /// 写异常日志（含堆栈）
        /// </summary>
        public static void WriteErrorLog(Exception ex)
        {
            ErrorLogger.Error(ex?.Message, ex);
        }

        #endregion

        #region 跟踪日志

        /// <summary>
        /// 写跟踪日志
        /// </summary>
        public static void WriteTraceLog(string msg)
        {
            TraceLogger.Info(msg);
        }

        /// <summary>
        /// 写跟踪日志，format 中的 {0}、{1}… 由 args 填充
        /// </summary>
        public static void WriteTraceLog(string format, params object[] args)
        {
            TraceLogger.Info(Format(format, args));
        }

        /// <summary>
        /// 写模块跟踪日志；extras 可为文本或 Pairing 生成的键值对
        /// </summary>
        public static void WriteTraceLog(ModuleType module, UpLogType logType, string className, string methodName, params object[] extras)
        {
            TraceLogger.Info(Compose(null, module, logType, className, methodName, extras));
        }

        /// <summary>
        /// 写开始跟踪日志
        /// </summary>
        public static void WriteBeginTraceLog(ModuleType module, UpLogType logType, string className, string methodName, params object[] extras)
        {
            TraceLogger.Info(Compose("Begin", module, logType, className, methodName, extras));
        }

        /// <summary>
        /// 写结束跟踪日志
        /// </summary>
        public static void WriteEndTraceLog(ModuleType module, UpLogType logType, string className, string methodName, params object[] extras)
        {
            TraceLogger.Info(Compose("End", module, logType, className, methodName, extras));
        }

        #endregion

        #region 调试、同步、网络、推送日志

        /// <summary>
        /// 写调试日志
        /// </summary>
        public static void WriteDebugLog(string format, params object[] args)
        {
            DebugLogger.Debug(Format(format, args));
        }

        /// <summary>
        /// 写模块调试日志
        /// </summary>
        public static void WriteDebugLog(ModuleType module, UpLogType logType, string className, string methodName, params object[] extras)
        {
            DebugLogger.Debug(Compose(null, module, logType, className, methodName, extras));
        }

        /// <summary>
        /// 写同步日志
        /// </summary>
        public static void WriteSyncLog(string msg)
        {
            SyncLogger.Info(msg);
        }

        /// <summary>
        /// 写网络日志
        /// </summary>
        public static void WriteNetLog(string format, params object[] args)
        {
            NetLogger.Info(Format(format, args));
        }

        /// <summary>
        /// 写推送日志
        /// </summary>
        public static void WritePushLog(string msg)
        {
            PushLogger.Info(msg);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Fills the placeholders; text that is not a valid format (such as JSON) is written as it
        /// is, followed by the arguments.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format ?? "", args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(" ", args);
            }
        }

        /// <summary>
        /// Builds "[stage][module][logType][class.method] extra key:value ...".
        /// </summary>
        private static string Compose(string stage, ModuleType module, UpLogType logType, string className, string methodName, object[] extras)
        {
            string head = (stage == null ? "" : "[" + stage + "]") + "[" + module + "][" + logType + "][" + className + "." + methodName + "]";
            if (extras == null || extras.Length == 0)
            {
                return head;
            }
            return head + " " + string.Join(" ", extras.Select(e => e is KeyValuePair<string, object> pair ? pair.Key + ":" + pair.Value : e?.ToString()));
        }

        #endregion
    }
}
