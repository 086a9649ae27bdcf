using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 请求类
    /// </summary>
    public class UpdataFiles
    {
        /// <summary>
        /// 命令
        /// </summary>
        public string cmd = "cloudphoto.file.batchupdate";

        /// <summary>
        /// 文件信息
        /// </summary>
        public List<FileInfo> fileInfoList;

        /// <summary>
        /// 画廊版本号
        /// </summary>
        public string galleryVer;

        /// <summary>
        /// 是否启用新的同步协议
        /// </summary>
        public bool newClient = true;

        /// <summary>
        ///  如果客户端计算hash则置true，否则置false(云端强制清零)
        /// </summary>
        public bool checkhash = true;
    }
}
