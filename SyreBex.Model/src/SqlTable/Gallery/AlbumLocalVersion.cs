namespace SyreBex.Model.SqlTable.Gallery
{
    /// <summary>
    /// Version strings and cursors start null, and the numeric fields start at 0. LatestVersion and
    /// TempVersion are numbers, unlike AlbumVersion and AlbumListVersion. HasDownAll is an int, not
    /// a bool.
    /// </summary>
    public class AlbumLocalVersion
    {
        /// <summary>
        /// 相册版本
        /// </summary>
        public string AlbumVersion { get; set; }
        /// <summary>
        /// 相册列表版本
        /// </summary>
        public string AlbumListVersion { get; set; }
        /// <summary>
        /// 图片最新版本
        /// </summary>
        public long LatestVersion { get; set; }
        /// <summary>
        /// 清空版本
        /// </summary>
        public string ClearVersion { get; set; }
        /// <summary>
        /// 更新数据库时间
        /// </summary>
        public long UpdateTime { get; set; }

        /// <summary>
        /// 版本信息
        /// </summary>
        public int HasDownAll { get; set; }

        /// <summary>
        /// 临时记录版本
        /// </summary>
        public long TempVersion { get; set; }

        /// <summary>
        /// 照片库拉取curosr
        /// </summary>
        public string Cursor { get; set; }

        /// <summary>
        /// 照片库回收站拉取cursor
        /// </summary>
        public string RecyCursor { get; set; }

        /// <summary>
        /// 时光机首次拉取时间轴时间
        /// </summary>
        public long BriefingTime { get; set; }

        /// <summary>
        /// 本地缓存相册的版本号 用来判断全量同步/增量同步
        /// 增量同步时，在本地库比较syncToken与增量同步返回的syncToken是否一致，
        /// 若一致，才修改或者删除；若不一致，舍弃。
        /// </summary>
        public string SyncToken { get; set; }
    }
}
