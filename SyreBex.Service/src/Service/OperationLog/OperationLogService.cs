/*
 * Collects user operation logs, uploads them to a log server and keeps the ones that can't be
 * sent. UploadOperateLogAsync feeds a static queue, which a background thread started by the
 * constructor pushes one log at a time. Failed pushes go to SaveUserlog, which stores them in the
 * SQLite UserLog table, or in a temp file while SQLite isn't initialized.
 * LoadCommitLocalLogService starts a timer that first re-sends the temp file's logs, then reads
 * pending table rows in batches and deletes the ones sent. PushLog turns logs into lowercased
 * event JSON, compresses and natively encrypts it, and sends it through PushLogRequest.
 */
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.Service.OperationLog
{
    public class OperationLogService
    {
        /// <summary>
        /// Query, delete-range and delete-all statements over the UserLog table, built once in the
        /// constructor. All three touch only rows with IsMaintenanceLog = 0.
        /// </summary>
        private string _QUERY_SQL = "";
        private string _DELETE_SQL = "";
        private string _DELETEAll_SQL = "";
        private const string sdk_name = "HiCloudPC";
        private const string sdk_ver = "1";
        private const string decive_type = "HiCloudPC";
        private static string app_ver = null;
        /// <summary>
        /// Layout read from the pointer returned by RefreshKey: two inline strings of up to 100000
        /// characters each. In PushLog, ChiefKey becomes the chifer header field and AesdEncrypt
        /// the event body.
        /// </summary>
        public struct EncryptStr
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100000)]
            public string ChiefKey;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100000)]
            public string AesdEncrypt;
        }
        /// <summary>
        /// Native encryptor used on Windows. It takes the compressed payload and its length and
        /// returns a pointer that PushLog reads as an EncryptStr.
        /// </summary>
        [DllImport("EncryptDll.dll", EntryPoint = "RefreshKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr RefreshKey(byte[] data, int length);
        private static OperationLogService oprLogService;
        /// <summary>
        /// Created on first access without locking. The constructor starts the upload thread, so
        /// the first access also starts background uploading.
        /// </summary>
        public static OperationLogService Instance
        {
            get
            {
                if (oprLogService == null)
                {
                    oprLogService = new OperationLogService();
                }
                return oprLogService;
            }
        }

        /// <summary>
        /// Fallback store used while SQLite is not initialized: a JSON array of UserLog in the Temp
        /// folder, named by a SHA-256 of a fixed string.
        /// </summary>
        private readonly string hitempfilePath = System.Environment.GetEnvironmentVariable("Temp") + "\\" + EncryptHelper.SHA256Encrypt("HiTemp") + ".temp"; //存放日志的临时文件目录路径
        private System.Timers.Timer LogTimer;
        /// <summary>
        /// Set only after the temp file was read and its logs pushed or saved. While it is false,
        /// every timer tick tries the file again.
        /// </summary>
        private bool hasReadTempFile = false;
        public OperationLogService()
        {
            //拼接数据库查询字段
            string selectColumns = string.Empty;
            // Collects every public property of UserLog, comma separated, so the SELECT columns
            // follow the model.
            typeof(UserLog).GetProperties().ToList().ForEach(p =>
            {
                if (selectColumns.Length > 0)
                {
                    selectColumns += ",";
                }
                selectColumns += " " + p.Name;
            });
            // Doubled braces leave literal {0} and {1} in the stored strings. string.Format fills
            // them later with the LIMIT batch size and the Id range to delete.
            _QUERY_SQL = $"SELECT {selectColumns} FROM {typeof(UserLog).Name} WHERE IsMaintenanceLog = 0 ORDER BY ID ASC  LIMIT {{0}} ";
            _DELETE_SQL = $" DELETE FROM {typeof(UserLog).Name} WHERE IsMaintenanceLog = 0 and ID BETWEEN {{0}} AND {{1}} ";
            _DELETEAll_SQL = $" DELETE FROM {typeof(UserLog).Name} WHERE IsMaintenanceLog = 0";
            // Starts the queue-draining thread, so logs queued through UploadOperateLogAsync begin
            // moving as soon as the instance exists.
            UploadLogBackground();
        }

        /// <summary>
        /// 开启提交定时器
        /// </summary>
        public void LoadCommitLocalLogService()
        {
            // The timer is created only when PushLogWaitTime is positive. Otherwise no stored rows
            // are uploaded by the timer, and only the error is logged.
            if (ShareData.PcclientProperties != null && ShareData.PcclientProperties.PushLogWaitTime > 0)
            {
                //定时器默认1秒后启动，后面每次启动时间的间隔时间由PushLogWaitTime变量决定
                LogTimer = new System.Timers.Timer();
                LogTimer.Interval = 1000;
                LogTimer.Elapsed += new System.Timers.ElapsedEventHandler(LogTimer_Elapsed);
                LogTimer.Start();//这个启动间隔时间是稍微靠后面一点，即每次启动要等一个间隔才会执行函数体
            }
            else
            {
                LogHelper.WriteErrorLog("loadCommitLocalLogService Failed as PcclientProperties err");
            }
        }
        /// <summary>
        /// 关闭上报定时器
        /// </summary>
        public void CloseCommitLocalLogService()
        {
            try
            {
                // Null when LoadCommitLocalLogService never created the timer.
                if (LogTimer != null)
                {
                    LogTimer.Enabled = false;
                    LogTimer.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog($"[{this.GetType().Name}] closeCommitLocalLogService Error msg:{ex.Message}");
            }
        }

        /// <summary>
        /// Static queue shared across threads. UploadOperateLogAsync adds to it, the background
        /// thread takes one entry per pass, and StopOperateLogUpload drains the rest.
        /// </summary>
        private static ConcurrentQueue<UserLog> oprLogsQueue = new ConcurrentQueue<UserLog>();
        /// <summary>
        /// Only enqueues, so the caller never waits on network or disk; a null log is ignored.
        /// </summary>
        public void UploadOperateLogAsync(UserLog userLog)
        {
            try
            {
                if (userLog == null)
                {
                    return;
                }
                oprLogsQueue.Enqueue(userLog);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog($"[{this.GetType().Name}] uploadOperateLog Error msg:{ex.Message}");
            }
        }

        public void UploadOperateLogSync(UserLog userLog)
        {
            try
            {
                if (userLog == null)
                {
                    return;
                }
                List<UserLog> userLogs = new List<UserLog>();
                userLogs.Add(userLog);
                // When the log switch is off, the && skips PushLog and the log is dropped. When it
                // is on, a failed push stores the log for the timer to retry.
                if (ShareData.UserPropertiesShow.LogSwitchState && !PushLog(userLogs))
                {
                    SaveUserlog(userLogs);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog($"[{this.GetType().Name}] uploadOperateLog Error msg:{ex.Message}");
            }
        }

        private static bool isStopBackgroundTask = false;

        /// <summary>
        /// The static stop flag ends the background loop at its next check and is never reset here.
        /// The remaining queue is then emptied into one list and saved, so queued logs end up in
        /// SQLite or the temp file.
        /// </summary>
        public void StopOperateLogUpload()
        {
            LogHelper.WriteTraceLog("StopOperateLogUpload Begin");
            isStopBackgroundTask = true;
            List<UserLog> userLogs = new List<UserLog>();
            while (!oprLogsQueue.IsEmpty)
            {
                UserLog log;
                if (oprLogsQueue.TryDequeue(out log))
                {
                    userLogs.Add(log);
                }
            }
            SaveUserlog(userLogs);
            LogHelper.WriteTraceLog("StopOperateLogUpload End");
        }
        private void UploadLogBackground()
        {
            // Takes one log per pass and sleeps 800 ms after every pass, so it pushes at most
            // about one log per 0.8 seconds plus request time. A failed push saves the log for the
            // timer. As a background thread it doesn't keep the process alive.
            new Thread(() =>
            {
                while (!ShareData.TaskCancelToken.IsCancellationRequested)
                {
                    if (isStopBackgroundTask)
                    {
                        break;
                    }
                    if (!oprLogsQueue.IsEmpty)
                    {
                        UserLog log;

                        if (oprLogsQueue.TryDequeue(out log))
                        {
                            List<UserLog> logs = new List<UserLog>() { log };
                            if (!PushLog(logs))
                            {
                                SaveUserlog(logs);
                            }
                        }
                    }
                    Thread.Sleep(800);
                }
            })
            { IsBackground = true }.Start();
        }
        private static object hitemplocker = new object();
        /// <summary>
        /// Consumes the temp file written while SQLite was unavailable. ReadLogFromTempFile deletes
        /// the file once parsed, so logs whose push fails must be saved again here.
        /// </summary>
        private void ReadTempFile()
        {
            try
            {
                List<UserLog> userLogs = this.ReadLogFromTempFile();
                if (userLogs == null)
                {
                    return;
                }

                //上报日志成功
                userLogs.ForEach(u =>
                {
                    // Empty identity and version fields are filled from the current session before
                    // upload.
                    if (string.IsNullOrEmpty(u.UserId))
                    {
                        u.UserId = ShareData.UserInfo.UserId;
                    }
                    if (string.IsNullOrEmpty(u.CountryCode))
                    {
                        u.CountryCode = ShareData.UserInfo.CountryCode;
                    }
                    if (string.IsNullOrEmpty(u.Appversion))
                    {
                        u.Appversion = ShareData.UserPropertiesShow.Version ?? string.Empty;
                    }
                });
                if (!PushLog(userLogs))
                {
                    SaveUserlog(userLogs);
                }

                // Not reached after the early return for a missing or empty file, or after an
                // exception, so the read is tried again on the next tick.
                hasReadTempFile = true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog($"[{this.GetType().Name}] readTempFile Error msg:{ex.Message}");
            }
        }
        private void LogTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Disabling first keeps a slow upload from overlapping the next Elapsed event,
                // which System.Timers.Timer raises on the thread pool.
                LogTimer.Enabled = false;//等待处理交易数据时先关闭定时器
                if (!hasReadTempFile)
                {
                    ReadTempFile();
                }
                GetOperateLogData();
                // The first tick fires after 1000 ms; after that the interval becomes
                // PushLogWaitTime seconds, so 60 gives 60000 ms. If PushLogWaitTime is 1, the
                // interval stays 1000 and this branch simply repeats.
                if (LogTimer.Interval == 1000)
                {
                    LogTimer.Interval = 1000 * ShareData.PcclientProperties.PushLogWaitTime;
                }
                LogTimer.Enabled = true;//接着上一次处理了交易数据消息的时间为基准开始计时，然后等待间隔时间（PushLogWaitTime）到了之后重复进入本函数
            }
            catch (Exception ex)
            {
                //此处可能没有完全执行完，就跳出方法（例如上报操作日志抛出异常）
                LogHelper.WriteErrorLog($"[{this.GetType().Name}] LogTimer_Elapsed Error msg:{ex.Message}");
                return;
            }
            finally
            {
                // Runs even after the catch returns, so an exception during upload still re-arms
                // the timer with the full interval.
                if (LogTimer != null && !LogTimer.Enabled)//这里的设备是如果关闭状态就开启，正常不会执行该分支
                {
                    LogTimer.Interval = 1000 * ShareData.PcclientProperties.PushLogWaitTime;
                    LogTimer.Enabled = true;
                }
            }
        }
        /// <summary>
        /// Reads up to PushLogSize pending rows in ascending Id order and pushes them in batches of
        /// 100. A batch's rows are deleted, and PushOperateLogTime stamped, when the push succeeds
        /// or the log switch is off.
        /// </summary>
        private void GetOperateLogData()
        {
            var operationlogs = SQLiteDBHelper.Instance.ExecuteReaderList(string.Format(_QUERY_SQL, ShareData.PcclientProperties.PushLogSize), SaveManager.Instance.UserLogTrans);
            if (operationlogs == null)
            {
                LogHelper.WriteTraceLog($"[{GetType().Name}][getOperateLogData] operationlogs is null");
                return;
            }
            if (operationlogs.Count == 0)
            {
                return;
            }
            LogHelper.WriteTraceLog(string.Format($"[{GetType().Name}][getOperateLogData] operationlogs count {operationlogs.Count}"));
            // For example, 250 rows gives 2.5, whose ceiling is 3, so batches start at 0, 100 and
            // 200 with lengths 100, 100 and 50.
            decimal count = decimal.Divide(operationlogs.Count, 100);
            count = Math.Ceiling(count);//向上非0整数，2.2=>3；2.0=>2
            for (int a = 0; a < count; a++)
            {
                var initPos = a * 100;
                if (operationlogs.Count <= initPos)
                {
                    break;
                }
                int length = 100;
                if (operationlogs.Count <= initPos + 100)
                {
                    length = operationlogs.Count - initPos;
                }
                var logs = operationlogs.GetRange(initPos, length);
                if (PushLog(logs) || !ShareData.UserPropertiesShow.LogSwitchState)//如果UserProperties为空或者为空的话会直接执行成功；如果上报失败，上报的起始时间以上一次（最近一次）成功的上报为准（这个上报时间一次性是做不到以小时为单位的修改删除的）
                {
                    // Deletes pending rows from the batch's smallest to its largest Id; the rows
                    // were read in ascending Id order, so the range covers the batch. A failed
                    // batch stays in the table for the next tick while later batches still run.
                    SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format(_DELETE_SQL, logs.Select(u => (BaseModel)u).Min(u => u.Id), logs.Select(u => (BaseModel)u).Max(u => u.Id)));
                    // The time is written in the invariant culture as yyyy/MM/dd HH:mm:ss, under
                    // the key named after OtherUserProperties.PushOperateLogTime.
                    SQLiteDBHelper.Instance.ExecuteNonQuery($"Update UserProperties Set Value='{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)}' where Key='{PropertyHelper.GetPropertyName<OtherUserProperties>(p => p.PushOperateLogTime)}';");
                }
            }

        }

        /// <summary>
        /// Marks the logs as non-maintenance so the timer's query picks them up. Logs are dropped
        /// when a logged-in user has the log switch off, but kept when there is no user. Before
        /// SQLite is ready they go to the temp file.
        /// </summary>
        private void SaveUserlog(List<UserLog> userLogs)
        {
            userLogs.ForEach(u =>
            {
                u.IsMaintenanceLog = 0;
            });
            if (ShareData.UserInfo != null && !string.IsNullOrEmpty(ShareData.UserInfo.UserId) && !ShareData.UserPropertiesShow.LogSwitchState)
            {
                return;
            }
            if (!ShareData.IsSqliteInitSuccess)
            {
                SaveLogToTempFile(userLogs);
            }
            else
            {
                SQLiteDBHelper.Instance.FastExecuteListSync(UserLogTrans.InsertSQL, userLogs, SaveManager.Instance.UserLogTrans);
            }
        }

        #region 上报日志
        /// <summary>
        /// 上报日志
        /// </summary>
        /// <param name="userLogs"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        private bool PushLog(List<UserLog> userLogs)
        {
            if (ShareData.UserInfo == null || string.IsNullOrEmpty(ShareData.UserInfo.UserId) || userLogs == null)
            {
                return false;
            }
            if (!ShareData.UserPropertiesShow.LogSwitchState)
            {
                return false;
            }
            if (string.IsNullOrEmpty(app_ver))
            {
                app_ver = ShareData.UserPropertiesShow.Version;
            }
            if (!CheckNetHelper.Instance.OnlineStatus)
            {
                return false;
            }
            Dictionary<string, object> logdatas = new Dictionary<string, object>();
            List<Dictionary<string, object>> eventslistdic = new List<Dictionary<string, object>>();//日志数据列表
            userLogs.ForEach(u =>
            {
                // Each log goes through JSON into a dictionary so Id and IsMaintenanceLog can be
                // removed before upload.
                Dictionary<string, object> pl = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(u));
                if (pl.ContainsKey("Id"))
                {
                    pl.Remove("Id");
                }
                if (pl.ContainsKey("IsMaintenanceLog"))
                {
                    pl.Remove("IsMaintenanceLog");
                }
                Dictionary<string, object> el = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new Events() { eventtime = TimeHelper.GetTimeStamp(DateTime.Now), Event = u.Action }));
                // The log's fields become the event's properties only when the Events model
                // serializes a properties key.
                if (el.ContainsKey("properties"))
                {
                    el["properties"] = pl;
                }
                eventslistdic.Add(el);
            });
            Dictionary<string, object> eventCommonProperties = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new EventCommonProperties()));
            Dictionary<string, object> events_common = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new Events_Common()));
            if (events_common.ContainsKey("properties"))
            {
                events_common["properties"] = eventCommonProperties;
            }
            //明文json数据
            string jsondata = JsonConvert.SerializeObject(new Dictionary<string, object>()
                    {
                        { "events_common",events_common},
                        { "events",eventslistdic},
                    });
            //压缩字节流
            byte[] postdata = PushLogRequest.GetPostData(jsondata.ToLower());
            try
            {
                // EncryptDll.dll is Windows-only: elsewhere its stand-in (stubs/NativeStubs) encrypts.
                EncryptStr s = (EncryptStr)Marshal.PtrToStructure(Environment.OSVersion.Platform == PlatformID.Win32NT ? RefreshKey(postdata, postdata.Length) : NativeStubs.EncryptDll.RefreshKey(postdata, postdata.Length), typeof(EncryptStr));
                string requestId = PushLogRequest.GetRequestId();
                LogHelper.WriteDebugLog($"[{GetType().Name}][OperatePushLog] RequestId:{requestId}");
                // The header goes through the Header model's JSON form, so its field names follow
                // that model. The same request id is also sent as the Request-Id HTTP header.
                Dictionary<string, object> dheader = JsonConvert.DeserializeObject<Dictionary<string, object>>(
                    JsonConvert.SerializeObject(new Header
                    {
                        chifer = s.ChiefKey,
                        requestid = requestId,
                        serviceid = PushLogRequest.SERVICEID_OPERQRT,
                        timestamp = TimeHelper.ConvertDateTimeToLong(DateTime.Now)
                    })
                );
                // The header plus encrypted event is compressed again and posted to /common/
                // followed by the operation service id. GetResponse's result is the push result.
                return PushLogRequest.GetResponse(PushLogRequest.GetPostData(JsonConvert.SerializeObject(
                    new Dictionary<string, object> {
                                    { "header", dheader},
                                    { "event", s.AesdEncrypt }
                    }
               )), "/common/" + PushLogRequest.SERVICEID_OPERQRT, requestId);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteErrorLog($"[PushLog]" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs PushLog on a thread-pool task.
        /// </summary>
        private Task<bool> PushLogAsync(List<UserLog> userLogs)
        {
            return Task.Factory.StartNew(() =>
            {
                return PushLog(userLogs);
            });
        }
        #endregion

        #region 上报日志临时存储文件日志转移到服务器

        /// <summary>
        /// 存放日志到临时文件
        /// </summary>
        /// <param name="userLogs"></param>
        public void SaveLogToTempFile(List<UserLog> userLogs)
        {
            lock (hitemplocker)//请求锁，当另外一个线程执行到这的时候，被拦截住，直到该线程执行完结束了锁，外个线程才会进入
            {
                try
                {
                    // Read-merge-write: existing entries are loaded, the new logs appended and the
                    // whole array rewritten, so the file grows until ReadLogFromTempFile deletes
                    // it. On an error the new logs are only logged as failed and are not stored.
                    List<UserLog> logs = null;
                    if (File.Exists(hitempfilePath))
                    {
                        string temp = File.ReadAllText(hitempfilePath);
                        if (!string.IsNullOrEmpty(temp))
                        {
                            logs = JsonConvert.DeserializeObject<List<UserLog>>(temp);
                        }
                    }
                    logs = logs ?? new List<UserLog>();
                    logs.AddRange(userLogs);
                    File.WriteAllText(hitempfilePath, JsonConvert.SerializeObject(logs));
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("[OperationLogService.saveLogToTempFile] Faile err:" + ex.Message);
                }
            }
        }
        /// <summary>
        /// 读取临时文件存放的日志
        /// </summary>
        public List<UserLog> ReadLogFromTempFile()
        {
            lock (hitemplocker)
            {
                List<UserLog> redata = null;
                try
                {
                    if (!File.Exists(hitempfilePath))
                    {
                        return redata;
                    }
                    string temp = File.ReadAllText(hitempfilePath);
                    if (string.IsNullOrEmpty(temp))
                    {
                        return redata;
                    }
                    redata = JsonConvert.DeserializeObject<List<UserLog>>(temp);
                    File.Delete(hitempfilePath);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("[BiLogManager.readLogFromempFile] Faile");
                    LogHelper.WriteErrorLog(ex);
                }
                return redata;
            }
        }

        /// <summary>
        /// Removes the temp file under the same lock the writers use, then deletes every
        /// non-maintenance row from the UserLog table.
        /// </summary>
        public void DeleteTempFileAndUserLog()
        {
            lock (hitemplocker)
            {
                if (File.Exists(hitempfilePath))
                {
                    File.Delete(hitempfilePath);
                }
            }
            SQLiteDBHelper.Instance.ExecuteNonQuery(_DELETEAll_SQL);
        }
        #endregion
    }
}
