/*
 * Splits one screen's work items, in their original order, into batches of at most 20 and tags
 * them with the screen's id.
 */
using System.Collections.Generic;

namespace SyreBex.Gallery
{
    /// <summary>
    /// 一屏的可见项，按批次分组；绘制循环逐批处理，发现有更新的一屏（screenWorkId 变化）时停止
    /// </summary>
    public class DisplayScreenWorkItem
    {
        /// <summary>
        /// 每批的项数
        /// </summary>
        private const int BatchSize = 20;

        public List<List<WorkItem>> batchWorks = new List<List<WorkItem>>();

        /// <summary>
        /// 这一屏的标识
        /// </summary>
        public string screenWorkId;

        /// <summary>
        /// 整屏已绘制完成
        /// </summary>
        public bool hasDone { get; set; }

        public DisplayScreenWorkItem(List<WorkItem> works, string id)
        {
            screenWorkId = id;
            // For example, 45 items give batches of 20, 20 and 5, while an empty list gives no
            // batches at all.
            for (int i = 0; i < works.Count; i += BatchSize)
            {
                batchWorks.Add(works.GetRange(i, System.Math.Min(BatchSize, works.Count - i)));
            }
        }
    }
}
