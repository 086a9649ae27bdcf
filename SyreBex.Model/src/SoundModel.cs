namespace SyreBex.Model
{
    /// <summary>
    /// Lower-case names match serialized fields; sizes and times arrive as strings.
    /// </summary>
    public class SoundModel
    {
        /// <summary>
        /// 访问时间
        /// </summary>
        public string accessTime { get; set; }

        /// <summary>
        /// acl ACL数据 (Access Control List) 主要包括授权对象和授权对象的访问权限。
        /// </summary>
        public string acl { get; set; }

        /// <summary>
        /// 文件的创建时间
        /// </summary>
        public string createTime { get; set; }

        /// <summary>
        /// 回收站文件源路径（回收站单个文件详情特有）
        /// </summary>
        public string dbank_srcpath { get; set; }

        /// <summary>
        /// 文件夹的数量
        /// </summary>
        public int dirCount { get; set; }

        /// <summary>
        /// 文件数量
        /// </summary>
        public int fileCount { get; set; }

        public string md5 { get; set; }

        public string merge { get; set; }

        /// <summary>
        /// 文件的修改时间
        /// </summary>
        public string modifyTime { get; set; }

        /// <summary>
        /// 按文件名搜索中的文件名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 指的是文件的最后版本号
        /// </summary>
        public string revisions { get; set; }

        /// <summary>
        /// sig ACL数据签名
        /// </summary>
        public string sig { get; set; }

        /// <summary>
        /// 当前文件的大小
        /// </summary>
        public string size { get; set; }

        /// <summary>
        /// spce 文件命名空间类型,值包含：personal
        /// </summary>
        public string space { get; set; }

        /// <summary>
        /// No description is given for this field or ts.
        /// </summary>
        public string sslUrl { get; set; }

        public string ts { get; set; }

        /// <summary>
        /// 媒体文件Type：3 视频类型 4 音频类型  5 图片类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 媒体文件的链接地址
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 当前播放状态
        /// </summary>
        public string playStatus { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string fullpath { get; set; }

        /// <summary>
        /// 播放列表索引
        /// </summary>
        public int s_index { get; set; }
    }
}
