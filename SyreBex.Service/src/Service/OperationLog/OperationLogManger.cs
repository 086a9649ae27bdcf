/*
 * Turns operation events into UserLog records and hands each one to OperationLogService, either at
 * once or through its async upload. Every public overload ends in OperateLog<TEnum>. That method
 * first asks OperationLogActionWithLock<TEnum>.CanLog, then builds the record from the event's
 * OperateEventAttribute and shared session data, then picks the sync or async upload. The
 * IOperationLog methods turn their OprTypeDelayedFlag into that choice through IsRealTime. One
 * instance is created lazily under a lock and reads the OS version once at creation.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SyreBex.Service.OperationLog
{
    /// <summary>
    /// 操作（用户行为）日志：按事件生成UserLog，交给OperationLogService上报（失败时存本地）
    /// </summary>
    public class OperationLogManger : IOperationLog
    {
        #region Fields

        private static readonly object locker = new object();
        private static OperationLogManger instance = null;

        /// <summary>
        /// 操作系统版本，创建实例时读取一次
        /// </summary>
        private readonly string romVersion = OSHelper.GetOSVersion();

        #endregion

        #region Constructors

        private OperationLogManger()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 单例
        /// </summary>
        public static OperationLogManger Instance
        {
            // This is double-checked creation: the lock is only taken while instance is still
            // null.
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new OperationLogManger();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion

        #region IOperationLog

        public void OperateBisicLog(OperateBisicEventType operateBisicEventType, OperateType operateType, int code = 1, string extend = null,
            long usetime = 0, OprTypeDelayedFlag delayedFlag = OprTypeDelayedFlag.none)
        {
            // The interface entries pass a null curModule, so CreateUserLog falls back to the
            // attribute's module or the current page. They pass zero sizes, since only file
            // transfers carry sizes.
            OperateLog(operateBisicEventType, operateType, code, extend, null, null, 0, 0, usetime, IsRealTime(delayedFlag));
        }

        public void OperateSpecialEventLog(OperateSpecialEventType specialEventType, OperateType operateType, int code = 1, string extend = null,
            long usetime = 0, OprTypeDelayedFlag delayedFlag = OprTypeDelayedFlag.none)
        {
            OperateLog(specialEventType, operateType, code, extend, null, null, 0, 0, usetime, IsRealTime(delayedFlag));
        }

        public void OperateSwitchModuleLog(OperateSwitchModuleEventType eventType, OperateType operateType, string nextModuleName = null,
            int code = 1, string extend = null, long usetime = 0, OprTypeDelayedFlag delayedFlag = OprTypeDelayedFlag.none)
        {
            OperateLog(eventType, operateType, code, extend, null, nextModuleName, 0, 0, usetime, IsRealTime(delayedFlag));
        }

        public void OperateSwitchPageLog(OperateSwitchPageEventType operateSwitchPage, OperateType operateType, string nextModuleName = null,
            int code = 1, string extend = null, long usetime = 0, OprTypeDelayedFlag delayedFlag = OprTypeDelayedFlag.none)
        {
            OperateLog(operateSwitchPage, operateType, code, extend, null, nextModuleName, 0, 0, usetime, IsRealTime(delayedFlag));
        }

        public void OperateFileTransLog(OperateFileTranslateEventType fileTranslateEventType, OperateType operateType, float uploadFileSize = 0, float downloadFileSize = 0,
            int code = 1, string extend = null, long usetime = 0)
        {
            // This method takes no delay flag, so isSync keeps its false default and the record
            // always goes to UploadOperateLogAsync.
            OperateLog(fileTranslateEventType, operateType, code, extend, null, null, uploadFileSize, downloadFileSize, usetime);
        }

        #endregion

        #region Overloads used by the views

        /// <summary>
        /// 基础事件（单击）
        /// </summary>
        public void OperateBisicLog(OperateBisicEventType operateBisicEventType)
        {
            // Code defaults to 1 and extend to null through the interface overload.
            OperateBisicLog(operateBisicEventType, OperateType.MouseClick);
        }

        /// <summary>
        /// 基础事件，扩展信息为键值对
        /// </summary>
        public void OperateBisicLog(OperateBisicEventType operateBisicEventType, OperateType operateType, Dictionary<string, object> extend)
        {
            // A null dictionary gives a null extend, not the string "null"; otherwise the
            // dictionary is serialized as a JSON object.
            OperateBisicLog(operateBisicEventType, operateType, 1, extend == null ? null : JsonConvert.SerializeObject(extend));
        }

        /// <summary>
        /// 特殊事件，扩展信息为键值对
        /// </summary>
        public void OperateSpecialEventLog(OperateSpecialEventType specialEventType, OperateType operateType, Dictionary<string, object> extend)
        {
            OperateSpecialEventLog(specialEventType, operateType, 1, extend == null ? null : JsonConvert.SerializeObject(extend));
        }

        /// <summary>
        /// 传输任务结束（成功或失败）的日志
        /// </summary>
        public void OperateFileTransLog(CloudTask task)
        {
            if (task == null)
            {
                return;
            }
            // Any task that is not an UploadTask is logged as a download, and TotalLength goes to
            // the matching upload or download size.
            bool isUpload = task is UploadTask;
            // Elapsed milliseconds are used only when EndTime is later than StartTime. An EndTime
            // 2.5 seconds after StartTime gives 2500, and an EndTime not after StartTime gives 0.
            long usetime = task.EndTime > task.StartTime ? (long)(task.EndTime - task.StartTime).TotalMilliseconds : 0;
            // Code is 1 only for TaskStatus.Complete and 0 for every other status; extend carries
            // the transfer id and the task type as a JSON object.
            OperateLog(isUpload ? OperateFileTranslateEventType.UPLOAD : OperateFileTranslateEventType.DOWNLOAD, OperateType.MouseClick,
                task.TaskStatus == TaskStatus.Complete ? 1 : 0,
                GetExtend(new KeyValuePair<string, object>("id", task.TransferId), new KeyValuePair<string, object>("type", task.TaskType.ToString())),
                null, null, isUpload ? task.TotalLength : 0, isUpload ? 0 : task.TotalLength, usetime);
        }

        /// <summary>
        /// 记录一个操作事件
        /// </summary>
        /// <typeparam name="TEnum">事件类型枚举（OperateBisicEventType、OperateSpecialEventType等）</typeparam>
        /// <param name="eventType">事件</param>
        /// <param name="operateType">操作方式</param>
        /// <param name="code">结果码</param>
        /// <param name="extend">扩展信息（JSON）</param>
        /// <param name="curModule">当前模块，为空时取当前页面</param>
        /// <param name="nextModule">跳转模块</param>
        /// <param name="uploadSize">上传大小</param>
        /// <param name="downloadSize">下载大小</param>
        /// <param name="usetime">耗时（毫秒）</param>
        /// <param name="isSync">是否立即上报（否则进入后台队列）</param>
        public void OperateLog<TEnum>(TEnum eventType, OperateType operateType, int code = 1, string extend = null, string curModule = null, string nextModule = null,
            float uploadSize = 0, float downloadSize = 0, long usetime = 0, bool isSync = false) where TEnum : struct
        {
            try
            {
                // Checked before the record is built, so a locked event costs nothing. This call
                // also uses up the one-time allowance left by GetLocker(..., true).
                if (!OperationLogActionWithLock<TEnum>.CanLog(eventType))
                {
                    return;
                }
                UserLog userLog = CreateUserLog(eventType, operateType, code, extend, curModule, nextModule, uploadSize, downloadSize, usetime);
                // When isSync is true, UploadOperateLogSync is called; otherwise the record goes
                // to UploadOperateLogAsync.
                if (isSync)
                {
                    OperationLogService.Instance.UploadOperateLogSync(userLog);
                }
                else
                {
                    OperationLogService.Instance.UploadOperateLogAsync(userLog);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lock check, record building or upload call is written to
                // the error log and not rethrown to the caller.
                LogHelper.WriteErrorLog("[OperationLogManger]OperateLog " + eventType + ":" + ex.Message);
            }
        }

        /// <summary>
        /// 记录一个操作事件（后台队列）
        /// </summary>
        public void OperateLogAsync<TEnum>(TEnum eventType, OperateType operateType, int code = 1, string extend = null, string curModule = null, string nextModule = null,
            float uploadSize = 0, float downloadSize = 0, long usetime = 0) where TEnum : struct
        {
            OperateLog(eventType, operateType, code, extend, curModule, nextModule, uploadSize, downloadSize, usetime, false);
        }

        /// <summary>
        /// 开始计时
        /// </summary>
        public void operateEventBegin(out Stopwatch stopwatch)
        {
            stopwatch = Stopwatch.StartNew();
        }

        #endregion

        #region Static helpers

        /// <summary>
        /// 键值对转为扩展信息（JSON对象）
        /// </summary>
        public static string GetExtend(params KeyValuePair<string, object>[] pairs)
        {
            // A null array gives "{}", and pairs with a null key are skipped. A repeated key keeps
            // its last value, so ("id",5),("id",6) gives {"id":6}.
            Dictionary<string, object> extend = new Dictionary<string, object>();
            if (pairs != null)
            {
                foreach (var pair in pairs)
                {
                    if (pair.Key != null)
                    {
                        extend[pair.Key] = pair.Value;
                    }
                }
            }
            return JsonConvert.SerializeObject(extend);
        }

        /// <summary>
        /// 页面对应的事件：取事件枚举中与页面同名（不区分大小写）的成员；
        /// isSwitch为false（刷新页面）时先找“页面名_REFRESH”
        /// </summary>
        public static T GetOprLogTypeByPageType<T>(PageType pageType, bool isSwitch) where T : struct
        {
            // T must be an enum type, or Enum.TryParse throws. For page X with isSwitch false, a
            // member named X_REFRESH in any letter case is returned if present; otherwise a member
            // named X; otherwise default(T), the zero value.
            T result;
            if (!isSwitch && Enum.TryParse(pageType + "_REFRESH", true, out result))
            {
                return result;
            }
            if (Enum.TryParse(pageType.ToString(), true, out result))
            {
                return result;
            }
            return default(T);
        }

        #endregion

        #region Private

        private static bool IsRealTime(OprTypeDelayedFlag delayedFlag)
        {
            // These seven flags send the record at once; none and every other flag go through
            // UploadOperateLogAsync.
            switch (delayedFlag)
            {
                case OprTypeDelayedFlag.Sync:
                case OprTypeDelayedFlag.Immediate:
                case OprTypeDelayedFlag.NeedUploadOPLogATOnce:
                case OprTypeDelayedFlag.UploadOPLogATOnce:
                case OprTypeDelayedFlag.BothRealTimeReport:
                case OprTypeDelayedFlag.NOT_DELAY:
                case OprTypeDelayedFlag.NoDelayed:
                    return true;
                default:
                    return false;
            }
        }

        private UserLog CreateUserLog<TEnum>(TEnum eventType, OperateType operateType, int code, string extend, string curModule, string nextModule,
            float uploadSize, float downloadSize, long usetime) where TEnum : struct
        {
            // The attribute may be missing. In that case Action falls back to the enum member's
            // name, OprType is empty, and the module fields fall back as below.
            OperateEventAttribute operateEvent = AttributesHelper<OperateEventAttribute>.GetCommonType(eventType);
            // CurModule takes the argument, then the attribute's currentModule, then the current
            // page; NextModule takes the argument, then the attribute's PushModule. Time and
            // StartTime come from two separate DateTime.Now reads, Info holds the enum type name,
            // and the sizes are stored as strings.
            return new UserLog()
            {
                Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Action = operateEvent != null && !string.IsNullOrEmpty(operateEvent.Description) ? operateEvent.Description : eventType.ToString(),
                UserId = ShareData.UserInfo?.UserId,
                DevId = ShareData.MacAddressEncrypt,
                Code = code.ToString(),
                Info = typeof(TEnum).Name,
                Extend = extend,
                TraceId = TraceIdHelper.GetTraceId(UpLogType.UnKnown),
                UseTime = usetime,
                StartTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now),
                Model = ShareData.PCModel,
                Romversion = romVersion,
                Appversion = ShareData.UserPropertiesShow?.Version ?? string.Empty,
                Reqsize = uploadSize.ToString(),
                Rspsize = downloadSize.ToString(),
                Logversion = 1,
                CurModule = curModule ?? operateEvent?.currentModule ?? ShareData.CurrentPageType.ToString(),
                Actiontype = operateType.ToString(),
                NextModule = nextModule ?? operateEvent?.PushModule,
                CountryCode = ShareData.UserInfo?.CountryCode,
                OprType = operateEvent == null ? string.Empty : ((int)operateEvent.BaseType).ToString(),
                IsMaintenanceLog = 0
            };
        }

        #endregion
    }
}
