/*
 * Shows completed cloud transfer tasks (V, wrapped in view models T) in a list, reading pages of
 * them from SQLite and keeping the list in step with the task manager. The constructor subscribes
 * to TaskManager<V>'s completion event, so any action that is a T is dropped from the list.
 * OpenList and ConfirmDelete both take the shared `locker`, so opening items and clearing the list
 * never overlap. GetPageList builds a query on the table named after V, passes the `trans` mapper
 * to the reader and hands the rows to the base class's LoadMoreTask.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Service.OperationLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using SyreBex.Utils;

namespace SyreBex.ViewModel
{
    public abstract class BaseCloudTaskCompleteListViewModel<T, V, M> : BaseListViewModel<T, V> where T : CloudTaskCompleteViewModel<V>
        where V : CloudTask, new()
    {
        /// <summary>
        /// Cast to ITransObject&lt;V&gt; in GetPageList; if M does not implement that interface,
        /// the `as` cast yields null and null is passed to the reader.
        /// </summary>
        public M trans;

        public RelayCommand<object> OpenListCommand { get; set; }

        public BaseCloudTaskCompleteListViewModel()
        {
            // The handler runs on whatever thread raises TaskCompelete, not necessarily the UI
            // thread.
            TaskManager<V>.Instance.TaskCompelete +=
              new Action<ITaskAction<V>>(Instance_TaskCompelete);
            OpenListCommand = new RelayCommand<object>(OpenList);
        }

        protected override void SetPromptModel()
        {
            // These resource strings are format templates whose {0} is filled with
            // DownloadOrUpload.
            DeleteAllText = string.Format(Application.Current.FindResource("ClearAllRecord") as string, DownloadOrUpload);
            DeleteSelectedText = string.Format(Application.Current.FindResource("ClearSelectedRecord") as string, DownloadOrUpload);
            // 创建提示窗口Model，设置内容信息
            PromptModel.Caption = Application.Current.FindResource("Prompt_Title") as string;
            PromptModel.BtnOkContent = Application.Current.FindResource("CancelAllPrompt_OkButtonComplete") as string;
            PromptModel.BtnCancelContent = Application.Current.FindResource("Prompt_CancelButton") as string;
        }

        /// <summary>
        /// 删除已存在的项
        /// </summary>
        /// <param name="action"></param>
        private void Instance_TaskCompelete(ITaskAction<V> action)
        {
            try
            {
                // Actions that are not a T are ignored, so other list types' items are left alone.
                if (action is T)
                {
                    T task = (T)action;
                    base.Remove(task, false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 打开地址
        /// </summary>
        /// <param name="items"></param>
        private void OpenList(object items)
        {
            lock (locker)
            {
                // A null argument, or one that is not an IEnumerable<object>, makes the `as` cast
                // return null and the foreach throws.
                foreach (var i in (items as IEnumerable<object>))
                {
                    if (i is T == false) continue;

                    // One operation-log entry is written for each item opened, so opening three
                    // items logs three entries.
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Transmit_CompletedDetail, OperateType.Learn, 1, null, 0, OprTypeDelayedFlag.Delayed);
                    (i as T).OpenCommand.Execute(null);
                }
            }
        }

        protected override void ConfirmDelete(bool isdelete)
        {
            // Confirming clears the in-memory list and then the stored rows; cancelling only logs,
            // with 0 instead of 1 as the third log argument.
            if (isdelete)
            {
                lock (locker)
                {
                    ClearAll();
                    string sql = string.Format("delete from {0} where TaskStatus='3'", typeof(V).Name);
                    // TransferCloudTask has no table of its own here, so its completed rows are
                    // deleted from both UploadTask and DownloadTask in one two-statement batch.
                    if ("TransferCloudTask".Equals(typeof(V).Name))
                    {
                        sql = string.Format("delete from {0} where TaskStatus='3';", "UploadTask") + string.Format(" delete from {0} where TaskStatus='3'", "DownloadTask");
                    }
                    // The delete is started asynchronously, so the lock covers only issuing it,
                    // not its completion.
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(sql);
                    // The count is sent as JSON text, e.g. {"num":12} when TotalCount is 12.
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Transmit_Completed_ClearRecord, OperateType.Cancel,
                        1, "{\"num\":" + TotalCount + "}");//批量删除传输成功文件的记录
                }
            }
            else
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Transmit_Completed_ClearRecord, OperateType.Cancel,
                    0, "{\"num\":" + TotalCount + "}");//批量删除传输成功文件的记录 取消
            }
        }

        /// <summary>
        /// With a null lastTask this returns the pageCount newest completed rows, e.g. the 20
        /// latest for pageCount 20; otherwise it continues from lastTask by excluding its id and
        /// keeping rows with an EndTime at or before its EndTime.
        /// </summary>
        protected override void GetPageList(V lastTask, int pageCount)
        {
            StringBuilder sql = new StringBuilder();
            // 先从数据库中获取最近的任务列表

            sql.Append("select * from " + typeof(V).Name + " where TaskStatus=3");
            if (lastTask != null)
            {
                sql.Append(" and id <> " + lastTask.Id);

                // The timestamp is written with millisecond precision so the text comparison
                // matches how EndTime is ordered.
                sql.Append(" and EndTime <= '" + lastTask.EndTime.ToString("yyyy-MM-dd HH:mm:ss.fff") + "'");
            }
            sql.Append(" order by EndTime desc limit " + pageCount);

            var transFromData = trans as ITransObject<V>;
            var dbTasks = SQLiteDBHelper.Instance.ExecuteReaderList(sql.ToString(), transFromData);
            base.LoadMoreTask(dbTasks);
        }
    }
}
