/*
 * Periodically uploads maintenance rows from the local SQLite UserLog table and deletes them once
 * the server accepts them. Start arms a timer whose handler calls CheckBiLogs, which reads a batch
 * through GetLogs; OperateLogs splits it into chunks of up to 100, and UpBiLogs posts each chunk
 * through PushLogRequest and, on success, has DelLogs remove that chunk's Id range and saves the
 * push time. Rows whose upload fails stay in the table and are read again on a later tick.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;

namespace SyreBex.Service
{
    public class BiLogHelper
    {
        private System.Timers.Timer LogTimer;
        private static BiLogHelper _biloghelper;
        private UserLog userLogs = new UserLog();
        /// <summary>
        /// period is the steady tick length in milliseconds, taken from PushLogWaitTime in seconds:
        /// a value of 30 gives 30000.
        /// </summary>
        private int period = 1000 * ShareData.PcclientProperties.PushLogWaitTime;
        public BiLogHelper()
        {

        }

        public static BiLogHelper Instance
        {
            get
            {
                if (_biloghelper == null)
                {
                    _biloghelper = new BiLogHelper();
                }
                return _biloghelper;
            }
        }
        /// <summary>
        /// The timer first fires after one second so a pending upload starts soon after launch, and
        /// the handler then switches it to period. Missing configuration or a wait time of zero or
        /// less is logged and leaves no timer running.
        /// </summary>
        public void Start()
        {
            try
            {
                if (ShareData.PcclientProperties != null && ShareData.PcclientProperties.PushLogWaitTime > 0)
                {
                    LogTimer = new System.Timers.Timer(1000);
                    LogTimer.Elapsed += LogTimer_Elapsed;
                    LogTimer.Start();
                }
                else
                    throw new Exception("pushlogwaittime error");
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
        }
        int i;
        /// <summary>
        /// 日志事件，写日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //采集
            LogTimer.Stop();
            // The timer is stopped while CheckBiLogs runs and restarted afterwards, so a slow
            // upload cannot overlap the next tick on another thread pool thread.
            CheckBiLogs();
            // Only the first tick still has the one-second interval; from then on every tick uses
            // period.
            if (LogTimer.Interval == 1000)
            {
                LogTimer.Interval = period;
            }
            LogTimer.Start();
        }

        public void Close()
        {
            if (LogTimer != null)
            {
                LogTimer.Stop();
                LogTimer.Dispose();
            }
        }
        public void CheckBiLogs()
        {
            // Without client properties there is no batch size to read with, so the timer is shut
            // down instead.
            if (ShareData.PcclientProperties == null)
            {
                Close();
                return;
            }
            GetLogs();
        }
        
        private void GetLogs()
        {
            try
            {                
            // Only maintenance rows are read, oldest Id first, at most PushLogSize per tick;
            // SaveManager.Instance.UserLogTrans is handed to the query helper as its second
            // argument.
            var biLogs = SQLiteDBHelper.Instance.ExecuteReaderList<UserLog>(
            $@"SELECT Time,
                                           [Action],
                                           UserId,
                                           DevId,
                                           Code,
                                           Info,
                                           Extend,
                                           TraceId,
                                           UseTime,
                                           StartTime,
                                           Model,
                                           Romversion,
                                           Appversion,
                                           Reqsize,
                                           Rspsize,
                                           Logversion,
                                           TraceEndFlag,
                                           Id
                                      FROM UserLog where IsMaintenanceLog = 1 order by Id Asc limit {ShareData.PcclientProperties.PushLogSize};", SaveManager.Instance.UserLogTrans);

                if (biLogs != null && biLogs.Count > 0)
                {
                    LogHelper.WriteTraceLog("GetBiLogs Count:" + biLogs.Count);
                    OperateLogs(biLogs);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
        }
        private void DelLogs(int startid, int endid)
        {
            // The table name comes from the type of the userLogs field, so it follows the UserLog
            // class name; the delete is limited to maintenance rows in the inclusive Id range of
            // one uploaded chunk.
            string tableName = userLogs.GetType().Name;
            SQLiteDBHelper.Instance.ExecuteNonQuery($"delete from {tableName} where IsMaintenanceLog = 1 And id between {startid} and {endid};");
            LogHelper.WriteTraceLog($"DelLogs StartId:{startid} EndId:{endid}");
        }
        /// <summary>
        /// 处理bi日志
        /// </summary>
        /// <param name="userLogs">bi日志</param>
        private void OperateLogs(List<UserLog> userLogs)
        {
            if (userLogs == null)
                return;
            // Rows are sent in chunks of 100: a batch of 250 goes out as 100, 100 and 50, each
            // with its own Id range for deletion.
            List<UserLog> biLogs2 = new List<UserLog>();
            int minid = 0;
            int maxid = 0;
            foreach (UserLog useLog in userLogs)
            {
                biLogs2.Add(useLog);
                if (biLogs2.Count == 100)
                {
                    minid = biLogs2.Min(u => u.Id);
                    maxid = biLogs2.Max(u => u.Id);
                    List<Dictionary<string,object>> listlog = new List<Dictionary<string, object>>();
                    biLogs2.ForEach(u =>
                    {
                       // Round-tripping through JSON turns each row into a name-to-value
                       // dictionary, so the listed fields can be removed and are not sent.
                       Dictionary<string, object> modelDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(u));
                       
                        modelDictionary.Remove("Id");
                        modelDictionary.Remove("IsMaintenanceLog");
                        modelDictionary.Remove("OprType");
                        modelDictionary.Remove("ResidenceTime");
                        modelDictionary.Remove("NextModule");
                        modelDictionary.Remove("Actiontype");
                        modelDictionary.Remove("CurModule");
                        listlog.Add(modelDictionary);
                    });
                    
                    UpBiLogs(listlog, minid, maxid);
                    biLogs2.Clear();
                }
            }
            // Sends the remainder left after the last full chunk; when the count is an exact
            // multiple of 100 this block is skipped.
            if (biLogs2.Count > 0)
            {
                minid = biLogs2.Min(u => u.Id);
                maxid = biLogs2.Max(u => u.Id);
                List<Dictionary<string, object>> listlog = new List<Dictionary<string, object>>();
                biLogs2.ForEach(u =>
                {
                    Dictionary<string, object> modelDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(u));

                    modelDictionary.Remove("Id");
                    modelDictionary.Remove("IsMaintenanceLog");
                    modelDictionary.Remove("OprType");
                    modelDictionary.Remove("ResidenceTime");
                    modelDictionary.Remove("NextModule");
                    modelDictionary.Remove("Actiontype");
                    modelDictionary.Remove("CurModule");
                    listlog.Add(modelDictionary);
                });
                UpBiLogs(listlog, minid, maxid);
                biLogs2.Clear();
            }
        }
        private void UpBiLogs(List<Dictionary<string,object>> listlog, int startid, int endid)
        {
            string responseStr;
            byte[] postData = PushLogRequest.GetPostData(listlog, "hmshimaintqrt", out responseStr);
            // Deletion and the PushTime update happen only when the server accepts the chunk, so a
            // failed upload keeps its rows for the next tick.
            if (PushLogRequest.GetResponse(postData, "/common/hmshimaintqrt", responseStr))
            {
                DelLogs(startid, endid);//清除数据库数据

                ShareData.OtherUserProperties.PushTime = DateTime.Now;
                // The time is written with the invariant culture and a fixed pattern, so the
                // stored text does not change with the machine's regional settings.
                SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.OtherUserProperties.PushTime.ToString("yyyy/MM/dd HH:mm:ss",DateTimeFormatInfo.InvariantInfo), PropertyHelper.GetPropertyName<OtherUserProperties>(p => p.PushTime)));
                LogHelper.WriteTraceLog($"UpBiLogs Update  PushTime:{ShareData.OtherUserProperties.PushTime} ");
            }
            listlog.Clear();
            
        }
    }
}
