/*
 * Static logging wrappers that prefix messages with "[PUSH]:" or "[PUSH ERROR]:" and write them to
 * the push, network or error log through LogHelper. When isBi is true, the same message is first
 * sent as a custom BI event through AppManager's Bilog.
 */
using System;
using System.Collections.Generic;
using SyreBex.Utils.Helpers;
using SyreBex.Global;
using SyreBex.Common.Enum;

namespace PushProxy
{
    class LogUtils
    {
        /// <summary>
        /// The constructor is private, so the class can be used only through its static methods.
        /// </summary>
        private LogUtils()
        { }

        /// <summary>
        /// Builds "[Class.Method]info", for example "[Svc.Start]ok", and passes it to the
        /// single-string Info overload.
        /// </summary>
        public static void Info(string className,string methodName,string info,bool isBi = false)
        {
            Info(string.Format("[{0}.{1}]{2}", className, methodName, info), isBi);
        }

        public static void Error(string className, string methodName, string info, bool isBi = false)
        {
            Error(string.Format("[{0}.{1}]{2}", className, methodName, info), isBi);
        }

        /// <summary>
        /// Info级别
        /// </summary>
        /// <param name="info">info信息</param>
        public static void Info(string info, bool isBi = false,bool isConsoleShow = true)
        {
            // Only Net forwards a result code. Info and Error send BI events with code "0" and
            // isNet false.
            String msg = "[PUSH]:" + info;
            if (isBi)
            {
                BiLog(msg, "0", false);
            }
            LogHelper.WritePushLog(msg);
        }

        /// <summary>
        /// http请求日志
        /// </summary>
        /// <param name="info"></param>
        public static void Net(string info, string code = "0", bool isBi = false, bool isConsoleShow = true)
        {
            String msg = "[PUSH]:" + info;
            if (isBi)
            {
                BiLog(msg, code, true);
            }

            LogHelper.WriteNetLog(msg);
        }


        public static void Error(string info, bool isBi = false, bool isConsoleShow = true)
        {
            String msg = "[PUSH ERROR]:" + info;
            if (isBi)
            {
                BiLog(msg, "0", false);
            }
            LogHelper.WriteErrorLog(msg);
        }

        /// <summary>
        /// BI发送
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="code"></param>
        /// <param name="isNet"></param>

        public static void BiLog(String msg, string code = "0", bool isNet = false)
        {
            // The message travels in a dictionary under the key "msg". The network variant also
            // passes the code, while the other OperateLog overload takes only the dictionary.
            Dictionary<String, Object> param = new Dictionary<string, object>();
            param.Add("msg", msg);
            if (isNet)
            {
                AppManager.Instance.Bilog.OperateLog(UpLogType.CUSTOM_EVT_2, code, "", param);
            }
            else
            {
                AppManager.Instance.Bilog.OperateLog(UpLogType.CUSTOM_EVT_2, param);
            }
        }
    }

   
}
