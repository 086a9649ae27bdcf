/*
 * Runs the action through DispatcherHelper.RunAsync and hands back a Task the caller can await. If
 * the action throws, the exception is logged and the task ends with false, so awaiting it never
 * throws.
 */
using System;
using System.Threading.Tasks;
using SyreBex.Common.Enum;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// Ui线程异步调度，可等待，异常写日志
    /// </summary>
    public static class AppDispatcherHelper
    {
        /// <summary>
        /// 在UI线程执行action；返回的Task在action执行完后完成
        /// </summary>
        public static Task BeginInvoke(string name, UpLogType logType, Action action)
        {
            // The result is true when the action returned and false when it threw.
            var done = new TaskCompletionSource<bool>();
            DispatcherHelper.RunAsync(new Action(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(logType + " " + name + " " + ex);
                    done.SetResult(false);
                }
            }));
            return done.Task;
        }
    }
}
