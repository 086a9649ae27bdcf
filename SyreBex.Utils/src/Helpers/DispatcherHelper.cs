/*
 * Runs delegates on a WPF Dispatcher stored once through InitDispatcher, either queued without
 * waiting (RunAsync) or blocking until done (RunSync). Both run methods wait in 1 ms sleeps until
 * a dispatcher has been set. If InitDispatcher is never called, the caller's thread stays in that
 * wait for good.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// Ui线程调度类
    /// </summary>
    public class DispatcherHelper
    {
        #region private members

        private static Dispatcher _dispatcherObject = null;

        /// <summary>
        /// 初始化调度程序
        /// </summary>
        /// <param name="dispatcher"></param>
        public static void InitDispatcher(Dispatcher dispatcher)
        {
            _dispatcherObject = dispatcher;
        }

        /// <summary>
        /// 异步执行
        /// </summary>
        /// <param name="delAction"></param>
        /// <param name="args"></param>
        public static void RunAsync(Delegate delAction, params object[] args)
        {
            // BeginInvoke queues the delegate with its args and returns at once, so exceptions
            // surface on the dispatcher's thread, not here.
            do
            {
                if (_dispatcherObject != null)
                {
                    _dispatcherObject.BeginInvoke(delAction, args);
                    return;
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
                
            } while (_dispatcherObject == null);
        }

        /// <summary>
        /// 同步执行
        /// </summary>
        /// <param name="delAction"></param>
        /// <param name="args"></param>
        public static void RunSync(Delegate delAction, params object[] args)
        {
           do
           {
                if (_dispatcherObject != null)
                {
                    // Invoke blocks this thread until the delegate has finished on the
                    // dispatcher's thread.
                    _dispatcherObject.Invoke(delAction, args);
                    return;
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
                
            } while (_dispatcherObject == null);
        }
        #endregion
    }
}
