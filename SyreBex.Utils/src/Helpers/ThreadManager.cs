/*
 * Provides the shared SmartThreadPool and a factory for separate pools.
 */
using SyreBex.Utils.STP;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 线程池管理
    /// </summary>
    public class ThreadManager
    {
        /// <summary>
        /// 界面相关后台工作（缩略图、相册计算等）共用的线程池
        /// </summary>
        public static SmartThreadPool Pool { get; } = new SmartThreadPool();

        /// <summary>
        /// 新建一个独立线程池（传输任务队列各用一个）
        /// </summary>
        public static SmartThreadPool GetSmartThreadPool()
        {
            // Every call creates a new pool that belongs to the caller; it is not tracked here.
            return new SmartThreadPool();
        }
    }
}
