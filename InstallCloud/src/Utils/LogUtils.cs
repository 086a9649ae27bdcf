/*
 * Appends telemetry records as JSON arrays to two files in the Temp directory: maintenance (Bi)
 * records and user-operation (Hi) records. Each write builds a dictionary of fixed fields, reads
 * and deserializes the whole existing file, appends the entry and rewrites the file. Each file has
 * its own lock, so writers in this process take turns per file. WriteOperLog also keeps the time
 * of the install click in a static field and, on install success, stores the elapsed milliseconds
 * in ResidenceTime. Exceptions are logged and never reach callers.
 */
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace InstallCloud.Utils
{
    public class LogUtils
    {
        /// <summary>
        /// Each file name is EncryptHelper's SHA256 output for a fixed label, so the path is the
        /// same on every run.
        /// </summary>
        private static readonly string hitempfilePath = Environment.GetEnvironmentVariable("Temp") + @"\" + EncryptHelper.SHA256Encrypt("HiTemp") + ".temp";
        private static readonly string bitempfilePath = Environment.GetEnvironmentVariable("Temp") + @"\" + EncryptHelper.SHA256Encrypt("BiTemp") + ".temp";
        /// <summary>
        /// Separate locks let Bi and Hi writes run at the same time; they coordinate only threads
        /// in this process.
        /// </summary>
        private static readonly object hitemplocker = new object();
        private static readonly object bitemplocker = new object();

        /// <summary>
        /// 写bi日志
        /// </summary>
        /// <param name="upLogType">上报类型</param>
        /// <param name="extend">扩展字段</param>
        public static void WriteBiLog(UpLogType upLogType, string extend)
        {
            try
            {
                // The lock covers the whole read, append and rewrite, so two concurrent callers
                // cannot each read the old list and overwrite the other's entry.
                System.Threading.Monitor.Enter(bitemplocker);
                DateTime dt = DateTime.Now;
                // Bi records carry Code 004_00000 and IsMaintenanceLog 1, while Hi records use
                // 004_00001 and 0. Time and StartTime both come from the same dt.
                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>
                {
                    {"Time", dt.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo)},
                    {"Action",  upLogType.ToString()},
                    {"Actiontype",  null},
                    {"Appversion",  null},
                    {"Code",  "004_00000"},
                    {"CountryCode",  null},
                    {"CurModule",  null},
                    {"DevId",  null},
                    {"Extend",  extend},
                    {"IsMaintenanceLog",  1},
                    {"Logversion",  1},
                    {"Model", Environment.Is64BitOperatingSystem ? "Win64" : "Win32"},
                    {"NextModule",  null},
                    {"OprType",  null},
                    {"Rspsize", 0},
                    {"Reqsize", 0},
                    {"ResidenceTime",  0},
                    {"Romversion", OSHelper.GetOSVersion()},
                    {"StartTime",  TimeHelper.GetTimeStamp(dt)},
                    {"TraceEndFlag",  1},
                    {"TraceId",  TraceIdHelper.GetTraceId(upLogType)},
                    {"UserId",  null},
                    {"UseTime",  0}//写入后上报时再设置
                };
                List<Dictionary<string, object>> logLists = null;
                // A missing or empty file, or one holding JSON null, starts a new list. Content
                // that is not a list of objects throws in DeserializeObject, so the new record is
                // dropped and the file is left as it was.
                if (File.Exists(bitempfilePath))
                {
                    string logStr = File.ReadAllText(bitempfilePath);
                    if (!string.IsNullOrEmpty(logStr))
                    {
                        logLists = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(logStr);
                    }
                }
                logLists = logLists ?? new List<Dictionary<string, object>>();

                logLists.Add(keyValuePairs);
                // The whole file is rewritten on every call, so each write costs more as entries
                // pile up.
                File.WriteAllText(bitempfilePath, JsonConvert.SerializeObject(logLists));
                WixBA.Model.Info("Write BiLog:" + keyValuePairs["Action"] + ";" + keyValuePairs["Extend"]);
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so logging never interrupts the installer.
                WixBA.Model.Info("Write BiLog Errror throw:" + ex.Message);
            }
            finally
            {
                System.Threading.Monitor.Exit(bitemplocker);
            }
        }

        /// <summary>
        /// 计时起始时间
        /// </summary>
        private static DateTime? installstartTime;

        #region 上报HI
        /// <summary>
        /// 写Hi操作日志
        /// </summary>
        public static void WriteOperLog<TEnum>(TEnum opertype, OperateType operateType, Dictionary<string, string> extend = null)
     where TEnum : struct
        {
            try
            {
                System.Threading.Monitor.Enter(hitemplocker);

                // upAction is the enum member's name, for example CLICK_INSTALL_CLOUD, and it is
                // also what the branches below compare against.
                string upAction = Enum.GetName(typeof(TEnum), opertype);
                string upactionType = null;//动作类型，标识基本动作操作，用户触发模块切换动作，模块内部动作
                string upNextModule = null;//时序图中触发切换成功的模块
                long useTime = 0;//基本动作：动作结束时间-动作启动时间 切换：切换成功模块动作结束时间-动作启动时间

                // The branch is chosen by the runtime enum type of opertype. Any other enum type
                // leaves Actiontype and NextModule null and ResidenceTime at 0.
                if (opertype is OperateBisicEventType)
                {
                    upactionType = "bisic_opr";
                    if (upAction.Equals(Enum.GetName(typeof(OperateBisicEventType), OperateBisicEventType.CLICK_INSTALL_CLOUD)))
                    {
                        // The start time is static and kept across calls; a later click overwrites
                        // it, so timing always runs from the most recent click.
                        installstartTime = DateTime.Now;
                    }
                }
                else if (opertype is OperateSwitchModuleEventType)
                {
                    upactionType = "switch_module";
                    upNextModule = "Login";

                    // Example: a click at 10:00:00.000 and a success at 10:00:42.500 give 42500
                    // ms. With no recorded click, the value stays 0. The start time is not
                    // cleared, so a second success is also measured from the same click.
                    if (upAction.Equals(Enum.GetName(typeof(OperateSwitchModuleEventType), OperateSwitchModuleEventType.INSTALL_SUCCESS)) && installstartTime.HasValue)
                    {
                        useTime = (long)(DateTime.Now.Subtract(installstartTime.Value).TotalMilliseconds);
                    }
                }

                DateTime dt = DateTime.Now;
                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>
                {
                    {"Time", dt.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo)},
                    {"Action",  upAction},
                    {"Actiontype",  upactionType},
                    {"Appversion",  null},
                    {"Code",  "004_00001"},
                    {"CountryCode",  null},
                    {"CurModule",  "InStall"},
                    {"DevId",  null},
                    {"Extend", Newtonsoft.Json.JsonConvert.SerializeObject(extend)},
                    {"IsMaintenanceLog",  0},
                    {"Logversion",  1},
                    {"Model", Environment.Is64BitOperatingSystem ? "Win64" : "Win32"},
                    {"NextModule",  upNextModule},
                    {"OprType", Convert.ToString((int)operateType)},
                    {"Rspsize", 0},
                    {"Reqsize", 0},
                    {"ResidenceTime", useTime},
                    {"Romversion", OSHelper.GetOSVersion()},
                    {"StartTime",  TimeHelper.GetTimeStamp(dt)},
                    {"TraceEndFlag",  1},
                    {"TraceId",  TraceIdHelper.GetTraceId(opertype)},
                    {"UserId",  null},
                    {"UseTime",  0}//写入后上报时再设置
                };

                List<Dictionary<string, object>> logLists = null;
                // This is the same read, append and rewrite cycle as the Bi file, applied to the
                // Hi file under its own lock.
                if (File.Exists(hitempfilePath))
                {
                    string logStr = File.ReadAllText(hitempfilePath);
                    if (!string.IsNullOrEmpty(logStr))
                    {
                        logLists = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(logStr);
                    }
                }
                logLists = logLists ?? new List<Dictionary<string, object>>();
                logLists.Add(keyValuePairs);

                File.WriteAllText(hitempfilePath, JsonConvert.SerializeObject(logLists));
                WixBA.Model.Info("Write OperateLog:" + keyValuePairs["Action"]);
            }
            catch (Exception ex)
            {
                WixBA.Model.Info("Write OperateLog Errror throw:" + ex.Message);
            }
            finally
            {
                // Released in finally so that a failed write still lets the next caller in.
                System.Threading.Monitor.Exit(hitemplocker);
            }
        }
#endregion
    }
}
