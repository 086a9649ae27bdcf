/*
 * Collects usage and network log records, checks them against the user's experience-plan consent,
 * and stores them in SQLite in batches. The OperateLog overloads and WriteNetBiLog all lead to
 * OperateNetLog. OperateNetLog builds a UserLog and either puts it on a static concurrent queue
 * or, while SQLite is not yet initialized, appends it to a JSON temp file. StartBiTask runs a
 * background thread that empties the queue about once a minute, inserting up to 1000 records per
 * call. The temp file is copied into the database when a record is logged after SQLite is ready,
 * and CloseBiTask writes whatever is still queued.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace SyreBex.Service
{
    /// <summary>
    /// BI日志管理者
    /// </summary>
    public class BiLogManager : IBiLog
    {
        /// <summary>
        /// Created on the first access of Instance and reused afterwards.
        /// </summary>
        private static BiLogManager _bilogManager;

        public static BiLogManager Instance
        {
            get
            {
                if (_bilogManager == null)
                {
                    _bilogManager = new BiLogManager();
                }
                // Every access also assigns this instance to AppManager.Instance.Bilog.
                AppManager.Instance.Bilog = _bilogManager;
                return _bilogManager;
            }
        }

        /// <summary>
        /// Read once when the instance is built and stored as Romversion in every record.
        /// </summary>
        private string rowversion = OSHelper.GetOSVersion();

        /// <summary>
        /// Each call starts a new background thread running SaveUserlog, so the thread does not
        /// keep the process alive on exit.
        /// </summary>
        public void StartBiTask()
        {
            bitask = new Thread(new ThreadStart(SaveUserlog));
            bitask.IsBackground = true;
            bitask.Start();
        }

        private void SaveUserlog()
        {
            LogHelper.WriteTraceLog("BiLogManager SaveUserlog Thread Started ");
            // Runs until the shared cancellation token fires or CloseBiTask clears isBiTaskRun.
            while (!ShareData.TaskCancelToken.IsCancellationRequested && isBiTaskRun)
            {
                try
                {
                    List<UserLog> dbUserLogs = new List<UserLog>();
                    // Dequeues everything available, including records added while this loop is
                    // running.
                    while (!userLogsQueue.IsEmpty && userLogsQueue.TryDequeue(out UserLog userLog))
                    {
                        if (!isBiTaskRun)
                        {
                            // Leaves the thread at once when CloseBiTask has cleared the flag,
                            // even partway through emptying the queue.
                            return;
                        }
                        dbUserLogs.Add(userLog);
                        // 每1000条，会插入一次数据
                        if (dbUserLogs.Count >= 1000)
                        {
                            // For example, 2500 queued records give two inserts of 1000 here and
                            // one insert of 500 after the loop.
                            SQLiteDBHelper.Instance.FastExecuteListSync(UserLogTrans.InsertSQL, dbUserLogs, SaveManager.Instance.UserLogTrans);
                            dbUserLogs.Clear();
                            Thread.Sleep(TimeSpan.FromMilliseconds(1));
                        }
                    }
                    if (dbUserLogs.Count > 0)
                    {
                        SQLiteDBHelper.Instance.FastExecuteListSync(UserLogTrans.InsertSQL, dbUserLogs, SaveManager.Instance.UserLogTrans);
                    }
                    // Waits one minute between passes; if an exception is thrown before this line,
                    // the catch logs it and the next pass starts without waiting.
                    Thread.Sleep(1000 * 60);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                }
            }
            LogHelper.WriteTraceLog("BiLogManager SaveUserlog Thread Stoped ");
        }

        public void CloseBiTask()
        {
            try
            {
                // Turning consent off first makes later log calls return early, except for the
                // AgreeUserPrivacyNetworkError action.
                ShareData.UserPropertiesShow.IsJoinUserExperiencePlan = false;
                isBiTaskRun = false;
                // ToList copies the queue without dequeuing, so these records stay in the queue
                // after the insert.
                SQLiteDBHelper.Instance.FastExecuteListSync(UserLogTrans.InsertSQL, userLogsQueue.ToList(), SaveManager.Instance.UserLogTrans);
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
        }

        public void OperateLog(UpLogType logType, string extend = null, string serialnumber = null)
        {
            // Uses the success code "004_00000" and a fixed success message.
            OperateLog(logType, "004_00000", "Operation success", extend, serialnumber);
        }

        public void OperateLog(UpLogType logType, Dictionary<string, object> dicextend)
        {
            OperateLog(logType, "004_00000", "Operation success", dicextend);
        }

        public void OperateLog(UpLogType logType, string code, string info, Dictionary<string, object> dicextend)
        {
            // The dictionary is serialized to a JSON string and passed as extend.
            OperateLog(logType, code, info, JsonConvert.SerializeObject(dicextend));
        }

        /// <summary>
        /// The consent check applies only when UserPropertiesShow is set; if it is null, the record
        /// is still logged.
        /// </summary>
        public void OperateLog(UpLogType logType, string code, string info, string extend = null, string serialnumber = null)
        {
            //当用户没有加入体验计划时，除网络离线同意底线隐私外不记录任何日志信息
            if (ShareData.UserPropertiesShow != null && !ShareData.UserPropertiesShow.IsJoinUserExperiencePlan
                && !UpLogType.AgreeUserPrivacyNetworkError.Equals(logType))
            {
                return;
            }
            // The enum name becomes the action, and the fixed value 1 is stored as the use time.
            OperateNetLog(logType.ToString(), code, info, TraceIdHelper.GetTraceId(logType), 1, extend, serialnumber);
        }

        /// <summary>
        /// 依据请求响应记录日志
        /// </summary>
        /// <param name="webRequest"></param>
        public void WriteNetBiLog(HttpWebRequest webRequest, int code, string errorMessage, string traceId, long calltime, string response, object postData)
        {
            // The action is chosen in this order: the nsp_svc query parameter, then "cmd" from the
            // post body, then nsp_svc from the post body, then the URI path.
            if (webRequest == null)
            {
                return;
            }

            string abspath = string.Empty;
            // Requests whose path contains either of these segments are never logged.
            if (webRequest.RequestUri.AbsolutePath.Contains("/common/hmshioperqrt") || webRequest.RequestUri.AbsolutePath.Contains("/common/hmshimaintqrt"))
            {
                return;
            }
            // Format "G" gives the HttpStatusCode name, so 404 becomes "NotFound"; a code that is
            // not a defined member is formatted as its digits.
            string info = Enum.Format(typeof(HttpStatusCode), code, "G");
            abspath = GetQueryParams(webRequest.RequestUri.Query, "nsp_svc");

            // The post body is examined only when its type is not marked serializable. It is
            // converted to a dictionary by serializing it to JSON and reading it back, and a
            // failed conversion leaves the dictionary null.
            if (postData != null && !postData.GetType().IsSerializable)
            {
                Dictionary<string, object> dicPostData = null;
                try
                {
                    dicPostData = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(postData));
                }
                catch
                {
                    //nothing
                }
                if (dicPostData != null)
                {
                    if (abspath.Length == 0)
                    {
                        abspath = dicPostData.ContainsKey("cmd") ? ObjToString(dicPostData["cmd"]) : string.Empty;
                    }
                    if (abspath.Length == 0)
                    {
                        abspath = dicPostData.ContainsKey("nsp_svc") ? ObjToString(dicPostData["nsp_svc"]) : string.Empty;
                    }
                }
            }

            if (abspath.Length == 0)
            {
                Uri uri = new Uri(webRequest.RequestUri.ToString());
                abspath = uri.AbsolutePath;
            }
            // A non-empty errorMessage is wrapped in a JSON object string with one field; an empty
            // or null message gives a null extend.
            string extend = string.IsNullOrEmpty(errorMessage) ? null : "{\"errorMessage\":\"" + errorMessage + "\"}";
            // The measured call time becomes the use time, and no serial number is passed.
            OperateNetLog(abspath, code.ToString(), info, traceId, calltime, extend);
        }
        /// <summary>
        /// Here the consent check compares the action string with the enum's name, because action
        /// is a string in this method.
        /// </summary>
        public void OperateNetLog(string action, string code, string info, string traceId, double userTime, string extend = null, string serialnumber = null)
        {
            //当用户没有加入体验计划时，除网络离线同意底线隐私外不能记录日志（底线数据隐私接口（基础服务接口，包括登录、联系我们））
            if (ShareData.UserPropertiesShow != null
                && !ShareData.UserPropertiesShow.IsJoinUserExperiencePlan
                && !UpLogType.AgreeUserPrivacyNetworkError.ToString().Equals(action))
            {
                return;
            }

            try
            {
                string version = "";
                if (ShareData.UserPropertiesShow.Version != null)
                {
                    version = ShareData.UserPropertiesShow.Version;
                }
                // Time is local time to the millisecond, StartTime is the current time converted
                // by TimeHelper, and the code is normalized by FormatCode.
                var userlog = new UserLog()
                {
                    Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    Action = action,
                    DevId = ShareData.MacAddressEncrypt,
                    UserId = (ShareData.UserInfo != null && !string.IsNullOrEmpty(ShareData.UserInfo.UserId)) ? ShareData.UserInfo.UserId : null,
                    Code = FormatCode(code),
                    Info = info,
                    TraceId = traceId,
                    UseTime = userTime,
                    StartTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now),
                    Extend = extend,
                    Appversion = version,
                    Logversion = 1,
                    Romversion = rowversion,
                    IsMaintenanceLog=1//标识是否维测日志
                };

                //临时保存到文件
                if (!ShareData.IsSqliteInitSuccess)
                {
                    // Until SQLite is initialized, records are written to the temp file and never
                    // reach the queue.
                    SaveLogToTempFile(userlog);
                    return;
                }
                userLogsQueue.Enqueue(userlog);
                //从临时文件读取
                if (File.Exists(bitempfilePath))
                {
                    ReadLogFromTempFileAsync();
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
        }
        /// <summary>
        /// 保存记录到本地临时文件
        /// </summary>
        /// <param name="userLog"></param>
        /// <returns></returns>
        private void SaveLogToTempFile(UserLog userLog)
        {
            // The static lock is shared with ReadLogFromTempFileAsync, so reading, appending and
            // rewriting the file, or flushing and deleting it, never overlap.
            lock (bitemplocker)
            {
                try
                {
                    List<UserLog> dbUserLogs = null;
                    //加载文件内容
                    if (File.Exists(bitempfilePath))
                    {
                        string fileContent = File.ReadAllText(bitempfilePath);
                        if (!string.IsNullOrEmpty(fileContent))
                        {
                            dbUserLogs = JsonConvert.DeserializeObject<List<UserLog>>(fileContent);
                        }
                    }
                    // Every save reads and rewrites the whole list, so each call costs more as the
                    // file grows.
                    dbUserLogs = dbUserLogs ?? new List<UserLog>();
                    //保存新内容
                    dbUserLogs.Add(userLog);
                    //清除历史数据并写新数据
                    using (FileStream fs = new FileStream(bitempfilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                        {
                            sw.Write(JsonConvert.SerializeObject(dbUserLogs));
                            sw.Flush();
                            sw.Close();
                        }
                        fs.Close();
                    }
                }
                catch (JsonReaderException jsonEx)
                {
                    // The file is deleted when it cannot be parsed, and the record being saved is
                    // lost too, because the exception happens before it is added.
                    File.Delete(bitempfilePath); //如果读取的格式不对，直接删除文件
                    LogHelper.WriteErrorLog("[BiLogManager.SaveLogToTempFile] JsonReaderException " + jsonEx.Message);
                }
                catch (Exception e)
                {
                    LogHelper.WriteErrorLog("[BiLogManager.saveLogToTempFile] Faile");
                    LogHelper.WriteErrorLog(e);
                }
            }
        }
        /// <summary>
        /// 从临时文件中读取日志并删除临时文件
        /// </summary>
        private void ReadLogFromTempFileAsync()
        {
            lock (bitemplocker)
            {
                try
                {
                    if (!File.Exists(bitempfilePath))
                    {
                        return;
                    }

                    string text = File.ReadAllText(bitempfilePath);
                    if (string.IsNullOrEmpty(text))
                    {
                        return;
                    }
                    // All stored records go to the database in one insert.
                    List<UserLog> logs = JsonConvert.DeserializeObject<List<UserLog>>(text);
                    if (logs != null)
                    {
                        SQLiteDBHelper.Instance.FastExecuteListSync(UserLogTrans.InsertSQL, logs, SaveManager.Instance.UserLogTrans);
                    }
                    // The file is deleted only after a successful insert; if the insert throws,
                    // the general catch keeps the file for the next attempt.
                    File.Delete(bitempfilePath);
                }
                catch (JsonReaderException jsonEx)
                {
                    // A file that cannot be parsed is discarded without inserting anything.
                    File.Delete(bitempfilePath); //如果读取的格式不对，直接删除文件
                    LogHelper.WriteErrorLog("[BiLogManager.SaveLogToTempFile] ReadLogFromTempFileAsync " + jsonEx.Message);
                }
                catch (Exception e)
                {
                    LogHelper.WriteErrorLog("[BiLogManager.readLogFromempFile] Faile");
                    LogHelper.WriteErrorLog(e);
                }
            }
        }

        /// <summary>
        /// 获取某个值
        /// </summary>
        /// <param name="queryString"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetQueryParams(string queryString, string key)
        {
            // Example: query "?a=1&nsp_svc=x.y" with key "nsp_svc" returns "x.y"; if no part
            // matches, the result is empty.
            string result = string.Empty;
            //remove ?
            if (queryString.StartsWith("?"))
            {
                queryString = queryString.Remove(0, 1);
            }
            //split params
            string[] querys = queryString.Split('&');
            foreach (string q in querys)
            {
                // The match is by prefix, so a parameter named "nsp_svc2" would also match this
                // key.
                if (q.StartsWith(key))
                {
                    if (q.Split('=').Length > 1)
                    {
                        // Takes the text between the first and second '='; "k=" yields an empty
                        // string and still ends the search.
                        result = q.Split('=')[1];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 对象转换为字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private string ObjToString(object obj)
        {
            // Null becomes an empty string, so callers can check Length safely.
            return (obj != null ? obj.ToString() : string.Empty);
        }

        /// <summary>
        /// Examples: null or empty gives "004_00000", "404" gives "004_00404", "123456" gives
        /// "004_123456", and "004_12" is returned unchanged.
        /// </summary>
        public static string FormatCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return "004_00000";
            }
            if (!code.StartsWith("004_"))
            {
                if (code.Length < 5)
                {
                    code = code.PadLeft(5, '0');
                }
                code = "004_" + code;
            }
            return code;
        }

        #region 记录日志线程
        /// <summary>
        /// Static, so every instance and every thread writes to this one queue, which the
        /// SaveUserlog thread empties.
        /// </summary>
        private static ConcurrentQueue<UserLog> userLogsQueue = new ConcurrentQueue<UserLog>();
        #endregion

        /// <summary>
        /// Set to false only by CloseBiTask and never set back, so a thread started later ends its
        /// loop without doing anything.
        /// </summary>
        private bool isBiTaskRun = true;
        private Thread bitask;
        /// <summary>
        /// The temp file sits in the folder named by the Temp environment variable, and its name is
        /// a SHA-256 hash of a fixed string.
        /// </summary>
        private readonly string bitempfilePath = System.Environment.GetEnvironmentVariable("Temp") + "\\" + EncryptHelper.SHA256Encrypt("BiTemp") + ".temp";
        /// <summary>
        /// Static, so all instances share one lock around the single temp file.
        /// </summary>
        private readonly static object bitemplocker = new object();
    }
}
