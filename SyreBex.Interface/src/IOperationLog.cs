/*
 * Five logging methods, each keyed by its own event-type enum plus an OperateType; all share
 * optional code defaulting to 1, extend to null and usetime to 0. The first four also take a
 * delayedFlag defaulting to OprTypeDelayedFlag.none; the file-transfer method instead takes upload
 * and download sizes as floats defaulting to 0.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Interface
{
    public interface IOperationLog
    {
        void OperateBisicLog(OperateBisicEventType operateBisicEventType, OperateType operateType, int code = 1, string extend = null,
            long usetime = 0, OprTypeDelayedFlag delayedFlag = OprTypeDelayedFlag.none);

        void OperateSpecialEventLog(OperateSpecialEventType specialEventType, OperateType operateType, int code = 1, string extend = null,
            long usetime = 0, OprTypeDelayedFlag delayedFlag = OprTypeDelayedFlag.none);

        /// <summary>
        /// In both switch methods nextModuleName comes before code, so passing a code positionally
        /// also requires a module name; otherwise use a named argument.
        /// </summary>
        void OperateSwitchModuleLog(OperateSwitchModuleEventType eventType, OperateType operateType, string nextModuleName = null,
            int code = 1, string extend = null,
            long usetime = 0, OprTypeDelayedFlag delayedFlag = OprTypeDelayedFlag.none);

        void OperateSwitchPageLog(OperateSwitchPageEventType operateSwitchPage, OperateType operateType, string nextModuleName = null,
           int code = 1, string extend = null, long usetime = 0, OprTypeDelayedFlag delayedFlag = OprTypeDelayedFlag.none);
        void OperateFileTransLog(OperateFileTranslateEventType fileTranslateEventType, OperateType operateType, float uploadFileSize = 0,float downloadFileSize = 0,
          int code = 1, string extend = null, long usetime = 0);
    }
}
