/*
 * Fetches the user's status code from the system configuration service at startup and then about
 * once a day. SysConfInit sends the init request on the thread pool and at once starts
 * SysConfRefresh on a background thread, so neither waits on the other. Each refresh stores the
 * new status in ShareData and passes it to SetNotice.SwitchNoticeByUserStatus when the app exists.
 * It then reloads the space and notice configuration.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.Basic;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.Service.Static

{
    public class SysConfInitManger
    {
        /// <summary>
        /// Built once when the class is first used, so both requests send the country code held in
        /// ShareData.UserInfo at that moment.
        /// </summary>
        private static string postdata = "{\"country\":\"" + ShareData.UserInfo.CountryCode + "\" }";
        public static void SysConfInit()
        {
            Task.Run(() =>
            {
                try
                {
                    // The status is kept only when Result is 0; exceptions are logged and end the
                    // task.
                    SysInitResponse sysInit = PCInterfaceFactory.Instance.HttpRequest<SysInitResponse>(BasicType.SysConfInit, postdata, "POST");
                    if (sysInit != null && sysInit.Result == 0)
                    {
                        ShareData.UserStatus = sysInit.UserStatus;
                        LogHelper.WriteTraceLog(ModuleType.PCClient, UpLogType.SysConfInit_Get_UserStatus, "SysConfInitManger", nameof(SysConfInit), "Get UserStatus Is " + ShareData.UserStatus); ;
                        BiLogManager.Instance.OperateLog(UpLogType.SysConfInit, new Dictionary<string, object>() { { "SysConfInit Get UserStatus Is ", ShareData.UserStatus } });
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("SysConfInit Error:" + ex.Message);
                    BiLogManager.Instance.OperateLog(UpLogType.SysConfInit, new Dictionary<string, object>() { { "SysConfInit_Error", ex.Message } });
                }
            });
            // Started at once, whether or not the init request succeeds; its first request comes
            // only after the first sleep.
            new Thread(SysConfRefresh) { IsBackground = true }.Start();
        }
        private static void SysConfRefresh()
        {
            // Cancellation is checked only between cycles, so a cancel during the sleep takes
            // effect up to a day later.
            while (!ShareData.TaskCancelToken.IsCancellationRequested)
            {
                try
                {
                    Random r = new Random();
                    // r.Next(0, 2) yields 0 or 1, so each cycle waits 23 or 24 hours.
                    Thread.Sleep(TimeSpan.FromHours(23 + r.Next(0, 2)));
                    SysRefreshResponse sysRefresh = PCInterfaceFactory.Instance.HttpRequest<SysRefreshResponse>(BasicType.SysConfRefresh, postdata, "POST");
                    if (sysRefresh != null && sysRefresh.Result == 0)
                    {
                        ShareData.UserStatus = sysRefresh.UserStatus;
                        LogHelper.WriteTraceLog(ModuleType.PCUI, UpLogType.SysConfRefresh_Get_UserStatus, "SysConfInitManger", nameof(SysConfRefresh), "Get UserStatus Is " + ShareData.UserStatus); ;
                        BiLogManager.Instance.OperateLog(UpLogType.SysConfRefresh, new Dictionary<string, object>() { { "SysConfRefresh Get UserStatus Is ", ShareData.UserStatus } });
                        if (AppManager.Instance.App != null)
                        {
                            SetNotice.SwitchNoticeByUserStatus(ShareData.UserStatus);
                        }
                    }
                    // These reloads run whether or not the status refresh succeeded, unless an
                    // earlier step threw.
                    GetPcclientProperties.GetSpaceOMConfig();
                    GetPcclientProperties.GetNoticeOMConfig();
                }
                catch (Exception ex)
                {
                    // Errors are caught inside the loop so one failed cycle does not end the
                    // refresh thread.
                    LogHelper.WriteErrorLog("SysConfRefresh Error:" + ex.Message);
                    BiLogManager.Instance.OperateLog(UpLogType.SysConfRefresh, new Dictionary<string, object>() { { "SysConfRefresh_Error", ex.Message } });
                }
            }
        }
    }
}
