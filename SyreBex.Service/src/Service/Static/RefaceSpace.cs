/*
 * Refreshes the user's cloud storage figures at intervals on a single background thread owned by a
 * shared instance. The thread is created with the instance but only starts on the first
 * StartReface; after that, StartReface and StopReface just toggle a flag that the loop checks
 * every 100 ms. Each refresh queries space and records when it happened in
 * ShareData.LastRefaceSpaceTime. It may also prompt the user to buy more space when free space
 * runs low, and it sends a ReInitCloudDataCommand message.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Utils.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.Service.Static
{
    public class RefaceSpace: IQuerySpace
    {
        private static readonly object lock_object = new object();
        private static RefaceSpace instance = null;
        private bool isStopReface = false;
        public static RefaceSpace Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lock_object)
                    {
                        if (instance == null)
                        {
                            instance = new RefaceSpace();
                        }
                    }
                }
                return instance;
            }
        }
        public bool IsStopReface
        {
            get { return isStopReface; }
            set
            {
                isStopReface = value;
                if (isStopReface)
                {
                    LogHelper.WriteTraceLog(ModuleType.HomePage, UpLogType.CloudCheckSpaceUpdate, GetType().Name, "IsStopReface", "StopReface Space");
                }
                else
                {
                    LogHelper.WriteTraceLog(ModuleType.HomePage, UpLogType.CloudCheckSpaceUpdate, GetType().Name, "IsStopReface", "BeginReface Space");
                }
            }
        }
        /// <summary>
        /// A background thread, so it does not keep the process alive on exit.
        /// </summary>
        private Thread refreshTask;
        private RefaceSpace()
        {
            refreshTask = new Thread(async () =>
            {
                while (true)
                {
                    Thread.Sleep(100);
                    // While stopped, the loop keeps waking every 100 ms and does no work.
                    if (IsStopReface)
                    {
                        continue;
                    }
                    // A refresh is due once SpaceRefaceTime seconds have passed since the last
                    // recorded refresh. While LastRefaceSpaceTime is still DateTime.MinValue the
                    // gap is huge, so that pass always qualifies and is the one case where
                    // refacePage is true.
                    var time = DateTime.Now - ShareData.LastRefaceSpaceTime;
                    if (time.TotalSeconds < ShareData.PcclientProperties.SpaceRefaceTime)
                    {
                        continue;
                    }
                    bool refacePage = false;
                    if (ShareData.LastRefaceSpaceTime == DateTime.MinValue)
                    {
                        refacePage = true;
                    }
                    await this.RefaceUserSpace(true);
                    Messenger.Instance().Notify("ReInitCloudDataCommand", refacePage);
                }
            })
            {
                IsBackground = true
            };
        }

        public void StartReface()
        {
            // The field is set directly, which bypasses the IsStopReface setter and its log line.
            isStopReface = false;
            // Start is called only while the thread has never run. Once started, its state no
            // longer equals Background|Unstarted, so later calls just clear the stop flag.
            if (refreshTask.ThreadState == (ThreadState.Background | ThreadState.Unstarted))
            {
                refreshTask.Start();
            }
        }

        public void StopReface()
        {
            isStopReface = true;
        }

        public async Task RefaceUserSpace(bool detail, bool refacePage = false)
        {
            await Task.Run(() =>
            {
                // The time returned by QuerySpace becomes the new refresh stamp, which restarts
                // the interval the loop waits for.
                ShareData.LastRefaceSpaceTime = UserSpaceManager.QuerySpace(detail).Value;
                if (!ShareData.ShowSpaceMessageInHome)
                {
                    DispatcherHelper.RunAsync(new Action(() =>
                    {
                        // The purchase prompt runs on the UI dispatcher only when total space is
                        // above 0 and free space is below the 16106127.36 threshold. Once free
                        // space reaches that threshold, ShowSpaceMessageInHome is cleared.
                        if (ShareData.AllSpace - ShareData.UsedSpace < 16106127.36 && ShareData.AllSpace > 0)
                        {
                            AppManager.Instance.App.ShowPurchaseSpaceMessage();
                        }
                    }));
                }
                if (ShareData.AllSpace - ShareData.UsedSpace >= 16106127.36)
                {
                    ShareData.ShowSpaceMessageInHome = false;
                }
                if (refacePage)
                {
                    Messenger.Instance().Notify("ReInitCloudDataCommand", true);
                }
            });
        }
        public DateTime? QuerySpace(bool isDetail)
        {
            return UserSpaceManager.QuerySpace(isDetail);
        } 
    }
}
