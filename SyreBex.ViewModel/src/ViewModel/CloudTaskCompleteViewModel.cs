/*
 * Base for items of finished transfers. StartTask returns the task's current status, so a finished
 * task is never run again. Open shows the local file in Explorer, and Delete records the deletion
 * with the task observer before stopping the task through the task manager.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using TaskObserber = SyreBex.Service.TaskObserber;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 传输完成基类
    /// </summary>
    public abstract class CloudTaskCompleteViewModel<T> : CloudTaskViewModel<T> where T : CloudTask, new()
    {
        public CloudTaskCompleteViewModel(T task)
            : base(task)
        {
            this.OpenCommand = new RelayCommand(Open);
        }

        public SyreBex.Common.Mvvm.RelayCommand OpenCommand { get; set; }

        /// <summary>
        /// 已完成的任务不再执行
        /// </summary>
        protected override Common.Enum.TaskStatus StartTask()
        {
            return Task.TaskStatus;
        }

        protected override void DisposeHelper()
        {
        }

        public virtual async void Open()
        {
            if (Task != null)
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Transmission_File_Fold, OperateType.Click, 1, null, 0, OprTypeDelayedFlag.Delayed);
                string file = this.Task.LocalPath;
                // An existing file is shown selected in Explorer, started on a worker thread so
                // the caller does not wait on Process.Start.
                if (File.Exists(file))
                {
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        Process.Start("explorer.exe", "/select,\"" + this.Task.LocalPath + "\"");
                    });
                }
                else
                {
                    // Otherwise climbs from the file's folder to the nearest existing ancestor and
                    // opens that; if no ancestor exists, nothing opens.
                    var i = new DirectoryInfo(Path.GetDirectoryName(this.Task.LocalPath));
                    while (i != null && !i.Exists) i = i.Parent;
                    if (i != null)
                    {
                        await System.Threading.Tasks.Task.Run(() =>
                        {
                            System.Diagnostics.Process.Start("explorer.exe", i.FullName);
                        });
                    }
                }
            }
        } 

        public override void Delete()
        {
            if (Task != null)
            {
                // Writes a one-item deletion record, tells the task observer, then stops the task
                // with true, the same value the base Delete passes.
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Download_Manage_Success, OperateType.Click, new Dictionary<string, object> { { "num", 1 } });
                TaskObserber.Operate(_task, new CloudTask.SqliteEventArgs(UpLogType.DELETE));
                TaskManager<T>.Instance.Stop(this, true);
            }
        }
    }
}
