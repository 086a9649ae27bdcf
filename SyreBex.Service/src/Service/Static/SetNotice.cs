/*
 * Decides which user notices to show from the remote notice policies and drives their repeats.
 * User status codes arrive from a background status request (RefaceStatus) or from push messages
 * with command 304 (GetPush), and both feed SwitchNoticeByUserStatus. Under lock_object, that
 * method walks the configured policies, stores a matching policy in ShareData.NoticeConfig and
 * shows a top banner, a full-screen notice or the AT-lost callback. The full-screen path starts
 * TimingDisplayNoticeThread, which later re-shows the notice from the timestamp and counter that
 * ShowNotice keeps in ShareData.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.Basic;
using SyreBex.Model.OM;
using SyreBex.Utils.Helpers;
using PushProxy;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SyreBex.Service.Static
{
    public class SetNotice
    {
        /// <summary>
        /// Serializes SwitchNoticeByUserStatus, which is entered from the status thread, push
        /// events and the daily refresh loop.
        /// </summary>
        public static readonly object lock_object = new object();
        /// <summary>
        ///  全屏通知定时展示
        /// </summary>
        public static Thread TimingDisplayNoticeThread = new Thread(TimingDisplayNotice) { IsBackground = true };
        //AT丢失通知
        public static Action ATLost;
        /// <summary>
        /// Set after the first AT-lost callback and never cleared here, so ATLost fires at most
        /// once per process.
        /// </summary>
        private static bool hasShowLostAT = false;
        /// <summary>
        /// 触发状态接口
        /// </summary>
        public static void RefaceStatus()
        {
            // The request runs on its own background thread so the caller is not blocked, and
            // nothing happens until ShareData.HasInit is set.
            new Thread(() =>
            {
                if (!ShareData.HasInit)
                {
                    return;
                }
                GetUserRegisterResponse status = PCInterfaceFactory.Instance.HttpRequest<GetUserRegisterResponse>(BasicType.GetUserRegister, "{\"params\": [\"userStatus\"]}", "POST");
                // Requires a non-empty resultMap that holds the "userStatus" key; otherwise the
                // response is ignored.
                if (status != null && status.result == 0 && status.resultMap != null && status.resultMap.Count > 0 && status.resultMap.ContainsKey("userStatus"))
                {
                    ShareData.UserStatus = status.resultMap["userStatus"];
                    LogHelper.WriteTraceLog(ModuleType.PCUI, UpLogType.RefaceStatus_Get_UserStatus, "SetNotice", nameof(RefaceStatus), "Get UserStatus Is " + ShareData.UserStatus); ;
                    BiLogManager.Instance.OperateLog(UpLogType.RefaceStatus_Get_UserStatus, new Dictionary<string, object>() { { "RefaceStatus Get UserStatus Is ", ShareData.UserStatus } });
                    // The received code is matched against each policy's userStatus and
                    // errorScenarioIds lists.
                    SwitchNoticeByUserStatus(ShareData.UserStatus);
                }
            })
            { IsBackground = true }.Start();
        }

        public static void GetPush()
        {
            PushProxyService pushService = PushProxyService.GetInstance();
            // Command 304 carries the status code in Content; other commands are ignored.
            pushService.PushMsgEvent += o =>
            {
                PushToClientParameter p1 = o as PushToClientParameter;
                if ((o as PushToClientParameter).Cmd.Equals("304"))
                {
                    SwitchNoticeByUserStatus(p1.Content);
                }
            };
        }
        public static void SwitchNoticeByUserStatus(string matchId)
        {
            lock (lock_object)
            {
                // Without loaded policies there is nothing to match, so the call only logs.
                if (ShareData.PcclientProperties.NoticeOMConfig == null || ShareData.PcclientProperties.NoticeOMConfig.PCConfig == null || ShareData.PcclientProperties.NoticeOMConfig.PCConfig.policies == null)
                {
                    LogHelper.WriteTraceLog("SwitchNoticeByUserStatus But Has Config Is Null");
                    return;
                }
                // While a full-screen notice or a top banner is up, new codes are not evaluated at
                // all.
                if (ShareData.HasShowNotice || ShareData.HasShowTop)
                {
                    LogHelper.WriteTraceLog("Matched But Has Show Top " + ShareData.HasShowTop + " Show Notice " + ShareData.HasShowNotice);
                    return;
                }
                foreach (Policies policies in ShareData.PcclientProperties.NoticeOMConfig.PCConfig.policies)
                {
                    try
                    {
                        // Policies are tried in config order; a scenario with a null list throws
                        // here, the catch logs it and the loop moves on to the next policy.
                        bool matchedStatus = policies.scenario.userStatus.Contains(matchId);
                        bool matchedError = policies.scenario.errorScenarioIds.Contains(matchId);
                        if (matchedStatus | matchedError)
                        {
                            // A matching policy with no actions ends the whole search, not just
                            // this policy.
                            if (policies.action == null || policies.action.Count == 0)
                            {
                                return;
                            }
                            //所有属性命中策略
                            if (policies.action.Contains(ActionType.ManuNotify.ToString()))
                            {
                                // Must be assigned before ShowTypeInConfig, which reads the
                                // noticeType list from ShareData.NoticeConfig rather than from
                                // this loop variable.
                                ShareData.NoticeConfig = policies;
                                //案例展示--TopBanner通知
                                if (!ShareData.HasShowTop && ShowTypeInConfig(NoticeType.TOP) && AppManager.Instance.App != null)
                                {
                                    AppManager.Instance.App.ShowTopBanner();
                                    // A match on userStatus is recorded as Time; a match only on
                                    // errorScenarioIds is recorded as Trigger.
                                    ShareData.TriggerType = matchedStatus ? NoticeTriggerType.Time : NoticeTriggerType.Trigger;
                                    LogHelper.WriteTraceLog(ModuleType.PCUI, UpLogType.SwitchNoticeByUserStatus_ShowTop, "SetNotice", nameof(SwitchNoticeByUserStatus), "Show TopBanner And Trigger By " + ShareData.TriggerType);
                                    BiLogManager.Instance.OperateLog(UpLogType.SwitchNoticeByUserStatus_ShowTop, "Show TopBanner And Trigger By " + ShareData.TriggerType);
                                }
                                //案例展示--全屏通知
                                if (ShareData.NoticeShowCount == 0 && ShowTypeInConfig(NoticeType.SCREEN) && AppManager.Instance.App != null)
                                {
                                    ShowNotice();
                                    LogHelper.WriteTraceLog(ModuleType.PCUI, UpLogType.SwitchNoticeByUserStatus_ShowFLG, "SetNotice", nameof(SwitchNoticeByUserStatus), "Show Notice ");
                                    BiLogManager.Instance.OperateLog(UpLogType.SwitchNoticeByUserStatus_ShowFLG, "Show Notice");
                                    // The timer loop never ends, so this check keeps Start from
                                    // being called on a thread that is already running.
                                    if (TimingDisplayNoticeThread.ThreadState == ThreadState.Stopped || TimingDisplayNoticeThread.ThreadState == (ThreadState.Unstarted | ThreadState.Background))
                                    {
                                        TimingDisplayNoticeThread.Start();
                                    }
                                }
                                // A ManuNotify match ends the search even when neither notice type
                                // was shown.
                                return;
                            }
                            else if (policies.action.Contains(ActionType.AtDetectNotify.ToString()))
                            {
                                ShareData.NoticeConfig = policies;
                                // After the first AT-lost callback this branch does nothing, and
                                // control falls through to HideAllNotice below.
                                if (!hasShowLostAT)
                                {
                                    ATLost?.Invoke();
                                    LogHelper.WriteTraceLog(ModuleType.PCUI, UpLogType.SwitchNoticeByUserStatus_Lost_AT, "SetNotice", nameof(SwitchNoticeByUserStatus), "Lost AT");
                                    BiLogManager.Instance.OperateLog(UpLogType.SwitchNoticeByUserStatus_Lost_AT, "Lost AT");
                                    hasShowLostAT = true;
                                    return;
                                }
                            }
                        }
                        //关闭Banner
                        AppManager.Instance.App.HideAllNotice(NoticeTriggerType.Time);
                    }
                    catch (Exception ee)
                    {
                        LogHelper.WriteErrorLog(ee);
                    }
                }
            }
        }
        /// <summary>
        /// 判断当前所触发的policy弹框是啥类型
        /// </summary>
        static bool ShowTypeInConfig(NoticeType type)
        {
            // Returns true only when the current NoticeConfig lists the type's enum name; a
            // missing or empty list means no notice of any type.
            if (ShareData.NoticeConfig == null || ShareData.NoticeConfig.noticeType == null || ShareData.NoticeConfig.noticeType.Count == 0)
            {
                return false;
            }
            if (ShareData.NoticeConfig.noticeType.Contains(type.ToString()))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 展示全屏通知
        /// </summary>
        static void ShowNotice()
        {
            // Count, timestamp and HasShowNotice change only when the app reports the notice as
            // shown, so a declined showing leaves the state as it was and is tried again later.
            if (AppManager.Instance.App.ShowNotice())
            {
                ShareData.NoticeShowTime = DateTime.Now;
                ShareData.NoticeShowCount++;
                Console.WriteLine("NoticeShowCount " + ShareData.NoticeShowCount);
                ShareData.HasShowNotice = true;//下个策略有ShowNotice操作时不触发
            }
        }
        /// <summary>
        /// Re-shows the full-screen notice on the schedule in NoticeConfig.notice: dayonce is the
        /// number of days that must pass since the last showing and times caps the total count.
        /// With dayonce 1 and times 3, the notice shown at the first match appears again about a
        /// day later and once more a day after that, after which the count of 3 stops further
        /// showings.
        /// </summary>
        public static void TimingDisplayNotice()
        {

            // The loop has no exit; it polls once a second for the life of the process.
            while (true)
            {
                Thread.Sleep(1000);
                // NoticeShowTime stays at DateTime.MinValue until ShowNotice first succeeds, so
                // the loop idles until then.
                if (ShareData.NoticeShowTime == DateTime.MinValue)
                {
                    continue;//还没展示过
                }
                if (ShareData.NoticeConfig.notice != null)
                {
                    // Each successful ShowNotice resets NoticeShowTime, so the interval is
                    // measured from the latest showing.
                    if (ShareData.NoticeShowTime.AddDays(ShareData.NoticeConfig.notice.dayonce) < DateTime.Now)
                    {
                        if (ShareData.NoticeShowCount < ShareData.NoticeConfig.notice.times)
                        {
                            int countBefore = ShareData.NoticeShowCount;
                            ShowNotice();
                            // Logging only when the count rose skips ticks where the app declined
                            // to show the notice.
                            if (ShareData.NoticeShowCount > countBefore)
                            {
                                LogHelper.WriteTraceLog(ModuleType.PCUI, UpLogType.TimingDisplayNotice_ShowFLG, "SetNotice", nameof(TimingDisplayNotice), "Show Notice ");
                                BiLogManager.Instance.OperateLog(UpLogType.TimingDisplayNotice_ShowFLG, "Show Notice");
                            }
                        }
                    }
                }
            }
        }
    }
}
