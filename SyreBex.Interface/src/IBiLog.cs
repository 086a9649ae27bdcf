/*
 * Four OperateLog overloads, each keyed by an UpLogType; two take a string-to-object dictionary of
 * extra fields, two take a message with an optional serial number defaulting to null.
 */
using System.Collections.Generic;
using SyreBex.Common.Enum;

namespace SyreBex.Interface
{
    public interface IBiLog
    {
        void OperateLog(UpLogType logType, Dictionary<string, object> dicextend);

        void OperateLog(UpLogType logType, string code, string info, Dictionary<string, object> dicextend);

        void OperateLog(UpLogType logType, string msg, string serialnumber = null);

        void OperateLog(UpLogType logType, string code, string info, string msg, string serialnumber = null);
    }
}
