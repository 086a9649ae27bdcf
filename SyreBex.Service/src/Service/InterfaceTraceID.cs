/*
 * Builds a trace id for a type by reading its BaseUplogType marker through AttributesHelper and
 * passing the found UpLogType to TraceIdHelper; when no marker is found it logs an error and falls
 * back to UpLogType.UnKnown.
 */
using SyreBex.Common.Enum;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    public  class InterfaceTraceID
    {
        public static string CreateTraceID(object type)
        {
            string traceID = string.Empty;
            BaseUplogType baseType =AttributesHelper<BaseUplogType>.GetCommonType(type);
            if (baseType != null)
            {
                traceID = TraceIdHelper.GetTraceId(baseType.UpLogType);
            }
            else
            {
                LogHelper.WriteErrorLog("no matched traceid");
                traceID = TraceIdHelper.GetTraceId(UpLogType.UnKnown);
            }

            return traceID;
        }
    }
}
