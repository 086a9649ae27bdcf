/*
 * Mirrors changes of a CloudTask object into the local SQLite table named after the task's runtime
 * type. Operate is an event handler: insert, update, pause and start events rewrite the task's
 * row, delete events remove it, and each handled event is also reported to BiLogManager. The
 * database calls are not awaited, so the handler returns before the write completes.
 */
using System;
using System.Data.SQLite;
using SyreBex.Common.Enum;
using SyreBex.Model;
using SyreBex.Utils;

namespace SyreBex.Service
{
    /// <summary>
    /// 观察者的Notify
    /// </summary>
    public class TaskObserber
    {
        //监听Cloud任务的CUD变更
        public static void Operate(object sender, CloudTask.SqliteEventArgs e)
        {
            // Events raised by anything other than a CloudTask are ignored. Statuses outside the
            // listed cases fall through the switch with no write.
            var data = sender as CloudTask;
            if (null == data) return;
            switch (e._status)
            {
                case UpLogType.SERVICE_CLOUD_TASK_OBSERVE_INSERT:
                case UpLogType.SERVICE_CLOUD_TASK_OBSERVE_UPDATE:
                case UpLogType.PAUSE:
                // Every column is written from the current object. Text goes through Escape, and
                // numbers use the invariant culture so they never pick up a locale's decimal
                // comma. Times are formatted with four fractional-second digits, and
                // IsLocalFileDownload is written as 1 or 0.
                case UpLogType.START:
                    // Only the row of this task (its type and transfer id) is written.
                    SQLiteDBHelper.Instance.ExecuteUpdateAsync(
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, @"UPDATE {0}
                                           SET FileName = '{1}',
                                               RelativePath = '{2}',
                                               AlbumId = '{3}',
                                               FileId = '{4}',
                                               UniqueId = '{5}',
                                               TotalLength = {6},
                                               Speed = {7},
                                               OldPosition = {8},
                                               Position = {9},
                                               LocalPath = '{10}',
                                               OriginalFileLocalPath = '{11}',
                                               TaskStatus = {12},
                                               TaskType = {13},
                                               StartTime = '{14}',
                                               EndTime = '{15}',
                                               RealTime = {16},
                                               IsFastUpload = {17},
                                               TransferId = '{18}',
                                               IsLocalFileDownload = {19}
                                         WHERE TaskType = @TaskType AND TransferId = @TransferId;", data.GetType().Name, Escape(data.FileName),
                            Escape(data.RelativePath), Escape(data.AlbumId), Escape(data.FileId), Escape(data.UniqueId), data.TotalLength, data.Speed,
                            data.OldPosition, data.Position, Escape(data.LocalPath), Escape(data.OriginalFileLocalPath),
                            (int)data.TaskStatus, (int)data.TaskType, data.StartTime.ToString("yyyy-MM-dd HH:mm:ss.ffff"),
                            data.EndTime.ToString("yyyy-MM-dd HH:mm:ss.ffff"), data.RealTime, data.IsFastUpload,
                            Escape(data.TransferId), data.IsLocalFileDownload ? 1 : 0),
                        new[]
                        {
                            new SQLiteParameter("@TaskType", (int)data.TaskType),
                            new SQLiteParameter("@TransferId", data.TransferId)
                        });
                    // Only the event status itself is reported, with no extra fields.
                    BiLogManager.Instance.OperateLog(
                        e._status,
                        null,
                        null);
                    break;
                case UpLogType.SERVICE_CLOUD_TASK_OBSERVE_DELETE:
                case UpLogType.DELETE:
                    // Deletes by the same task type and transfer id: TaskType as its integer value
                    // and the transfer id as an escaped literal.
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                        string.Format(
                            @"DELETE FROM {0} WHERE TaskType={1} AND TransferId= '{2}'", data.GetType().Name,
                            (int)data.TaskType, Escape(data.TransferId)));
                    BiLogManager.Instance.OperateLog(
                        e._status,
                        null,
                        null);
                    break;
            }
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a SQL string literal; for example,
        /// O'Brien.jpg becomes O''Brien.jpg. A null value returns null, which string.Format renders
        /// as empty, giving ''.
        /// </summary>
        private static string Escape(object value)
        {
            return value?.ToString().Replace("'", "''");
        }
    }
}
