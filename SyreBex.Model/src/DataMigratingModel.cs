using System.Collections.Generic;

namespace SyreBex.Model
{
    /// <summary>
    /// Public fields rather than properties, named to match the serialized keys.
    /// </summary>
    public class DataMigratingModel
    {
        /// <summary>
        /// 用户总空间和已使用空间
        /// 单位：byte
        /// e.g. {“quotaTotal":"123","quotaUsed":"456"}
        /// </summary>
        public Dictionary<string, string> storageQuota;

        /// <summary>
        /// 数据版本
        /// </summary>
        public string dataVersion;

        /// <summary>
        /// 缩略图的大小上限（含“small"及“medium"）
        /// 单位：byte
        /// </summary>
        public long maxThumbnailSize;

        /// <summary>
        /// 16：是否需要迁移
        /// true是：需要迁移
        /// false否：已在最目标云盘，无需迁移
        /// </summary>
        public bool needUpdate;

        /// <summary>
        /// 最大文件数目
        /// </summary>
        public string maxFileUploadSize;

        /// <summary>
        /// 目标云盘域名
        /// </summary>
        public string domain;

        /// <summary>
        /// 资源类型。枚举值为application/json
        /// </summary>
        public string category;

        /// <summary>
        /// 用户信息
        /// </summary>
        public DataMigratingUserModel user;

        /// <summary>
        /// 文件树分级数
        /// 文件目录层级数限值（包括账户根目录，不包括文件根目录）
        /// </summary>
        public int folderLevel;
    }

    /// <summary>
    /// Public fields named after the serialized keys.
    /// </summary>
    public class DataMigratingUserModel
    {
        public string permissionId;
        public string displayName;
        public bool me;
        public string category;
        public string userId;
    }
}
