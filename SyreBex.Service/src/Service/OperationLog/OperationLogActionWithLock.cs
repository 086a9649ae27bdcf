/*
 * Lets a caller suppress operation-log records for one event: GetLocker marks the event,
 * OperationLogManger.OperateLog asks CanLog before each record, and ReleaseLocker clears the mark.
 * Because the class is generic and static, each TEnum gets its own dictionary and lock object, so
 * a lock only affects calls made with that same enum type.
 */
using System.Collections.Generic;

namespace SyreBex.Service.OperationLog
{
    /// <summary>
    /// 操作日志按事件加锁：事件加锁期间，OperationLogManger不再记录该事件（批量操作只记一次）
    /// </summary>
    /// <typeparam name="TEnum">事件类型枚举</typeparam>
    public static class OperationLogActionWithLock<TEnum> where TEnum : struct
    {
        private static readonly object locker = new object();

        /// <summary>
        /// 已加锁的事件，值为加锁后还可记录的次数
        /// </summary>
        private static readonly Dictionary<TEnum, int> lockedEvents = new Dictionary<TEnum, int>();

        /// <summary>
        /// 给事件加锁
        /// </summary>
        /// <param name="eventType">事件</param>
        /// <param name="logOnce">加锁后是否还记录一次（批量操作的那一次）</param>
        /// <returns>事件原先是否已加锁</returns>
        public static bool GetLocker(TEnum eventType, bool logOnce = false)
        {
            lock (locker)
            {
                bool wasLocked = lockedEvents.ContainsKey(eventType);
                if (!wasLocked)
                {
                    // A second GetLocker on a locked event leaves its count untouched and returns
                    // true. For example, GetLocker(e, true) stores 1; the first CanLog(e) returns
                    // true and stores 0, and every later CanLog(e) returns false until
                    // ReleaseLocker(e).
                    lockedEvents[eventType] = logOnce ? 1 : 0;
                }
                return wasLocked;
            }
        }

        /// <summary>
        /// 释放事件的锁
        /// </summary>
        public static void ReleaseLocker(TEnum eventType)
        {
            lock (locker)
            {
                lockedEvents.Remove(eventType);
            }
        }

        /// <summary>
        /// 事件当前是否可记录（未加锁，或加锁时留有的一次）
        /// </summary>
        internal static bool CanLog(TEnum eventType)
        {
            lock (locker)
            {
                int remain;
                if (!lockedEvents.TryGetValue(eventType, out remain))
                {
                    return true;
                }
                if (remain > 0)
                {
                    lockedEvents[eventType] = remain - 1;
                    return true;
                }
                return false;
            }
        }
    }
}
