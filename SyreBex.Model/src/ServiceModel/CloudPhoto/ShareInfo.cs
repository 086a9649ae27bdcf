using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// flversion, iversion, privilege and size are read as they come.
    /// </summary>
    public class ShareInfo
    {
        /// <summary>
        /// 共享相册所有者ID
        /// </summary>
        public string ownerId;

        /// <summary>
        /// 共享资源URL
        /// </summary>
        public string resource;

        /// <summary>
        /// 共享相册ID
        /// </summary>
        public string shareId;

        /// <summary>
        /// 共享相册名
        /// </summary>
        public string shareName;

        /// <summary>
        /// 共享相册所有账号
        /// </summary>
        public string ownerAcc;

        /// <summary>
        /// 共享邀请
        /// </summary>
        public List<ShareReceiver> receiverList;

        /// <summary>
        /// 图片总数
        /// </summary>
        public int photoNum;

        /// <summary>
        /// 创建时间
        /// </summary>
        public long createTime;

        /// <summary>
        /// 共享相册来源
        /// </summary>
        public string source;

        /// <summary>
        /// Version value of type long.
        /// </summary>
        public long flversion;

        /// <summary>
        /// Second version value of type long.
        /// </summary>
        public long iversion;

        /// <summary>
        /// Privilege as a string here, though ShareReceiver uses an int.
        /// </summary>
        public string privilege;

        /// <summary>
        /// Size value.
        /// </summary>
        public long size;
    }
}
