using System;
using System.Threading;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 命名互斥执行帮助类
    /// </summary>
    public class MutexHelper
    {
        /// <summary>
        /// 持有名为name的互斥量时执行action，同名的调用依次执行
        /// </summary>
        public static void MutexExec(string name, Action action)
        {
            using (var mutex = new Mutex(false, "RalvaNia_" + name))
            {
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    // The previous owner exited while holding it; the mutex is now ours.
                }
                try
                {
                    action();
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
