using System;
using SyreBex.Common.Enum;
using SyreBex.Model.ServiceModel;

namespace SyreBex.Service
{
    /// <summary>
    /// 上传助手基类。UploadViewModel picks a subclass by task type, subscribes to Progressed and
    /// Log, and calls UpLoad until it succeeds, is stopped or fails for good.
    /// </summary>
    public abstract class UpLoadHelper
    {
        private long _position;

        /// <summary>
        /// Total length of the file being uploaded, as the task gave it.
        /// </summary>
        protected long _totalLength;

        /// <summary>
        /// 进度：(已上传位置, 本次变化量)
        /// </summary>
        public event Action<long, long> Progressed;

        /// <summary>
        /// 任务日志
        /// </summary>
        public event Action<string> Log;

        /// <summary>
        /// Set by the task to stop the running upload.
        /// </summary>
        public virtual bool IsStop { get; set; }

        /// <summary>
        /// With IsStop: the stop is a pause that should go back to waiting.
        /// </summary>
        public bool IsPauseToWait { get; set; }

        /// <summary>
        /// 当前上传的本地文件
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 已上传位置；setting it raises Progressed with the new position and the change.
        /// </summary>
        public long Position
        {
            get { return _position; }
            set
            {
                long variance = value - _position;
                _position = value;
                Progressed?.Invoke(value, variance);
            }
        }

        /// <summary>
        /// 云盘文件信息（网盘上传时填写）
        /// </summary>
        public CloudDiskFileInfo CloudDiskFileInfo { get; } = new CloudDiskFileInfo();

        /// <summary>
        /// 图库上传结果（相册上传成功后填写）
        /// </summary>
        public PCCallPortalGallery PCCallPortalGallery { get; protected set; }

        /// <summary>
        /// 服务端保存的文件名；为空时任务名不变
        /// </summary>
        public string SaveFileName { get; protected set; }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="sourcePath">本地文件</param>
        /// <param name="targetPath">目标（相册ID或云端路径）</param>
        /// <param name="totalLength">文件大小</param>
        /// <param name="taskName">任务名（文件名）</param>
        /// <param name="originalFileLocalPath">上次保存的断点信息</param>
        /// <param name="traceId">任务ID</param>
        /// <param name="exception">失败原因</param>
        /// <param name="isFastUpload">秒传标志</param>
        /// <param name="serverPath">云端路径</param>
        /// <param name="currentFileUploadInfo">本次的断点信息</param>
        /// <param name="fileId">云端文件ID</param>
        /// <returns>是否成功</returns>
        public abstract bool UpLoad(string sourcePath, string targetPath, long totalLength, string taskName,
            string originalFileLocalPath, string traceId, out TaskException exception, ref int isFastUpload,
            out string serverPath, out string currentFileUploadInfo, out string fileId);

        /// <summary>
        /// 写任务日志
        /// </summary>
        protected void WriteLog(string message)
        {
            Log?.Invoke(message);
        }
    }
}
