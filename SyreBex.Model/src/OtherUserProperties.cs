using System;

namespace SyreBex.Model
{
    /// <summary>
    /// 其他用户属性
    /// </summary>
    public class OtherUserProperties
    {
        /// <summary>
        /// 推送时间
        /// </summary>
        [SqlData(IsSave = true)]
        public DateTime PushTime { get; set; }

        /// <summary>
        /// 推送备份时间
        /// </summary>
        [SqlData(IsSave = true)]
        public DateTime PushOperateLogTime { get; set; }

        /// <summary>
        /// 图片行数
        /// </summary>
        [SqlData(IsSave = true)]
        public int GalleryRowCount { get; set; } = 3;

        /// <summary>
        /// 缓存容量
        /// </summary>
        [SqlData(IsSave = true)]
        public int VolumnValue { get; set; } = 50;

        /// <summary>
        /// 本地数据库上一次清理的版本
        /// </summary>
        [SqlData(IsSave = true)]
        public string LastClearVersion { get; set; } = string.Empty;

        /// <summary>
        /// 插入sqlite中记录，上一次处理过同步盘的guid文件夹下的文档内容
        /// </summary>
        [SqlData(IsSave = true)]
        public string SyncDiskGuidDocumentHash { get; set; } = string.Empty;
    }
}
