/*
 * Uploads a local file into a cloud-disk folder in two network steps: it asks the NSP service for
 * an upload address for targetPath + name, then reads the whole file into memory and sends it
 * through a DriveUploadHttp. Before the request it fills the shared CloudDiskFileInfo record with
 * the file's name, remote path, size, suffix and time stamp. IsStop forwards to whichever sender
 * is active, so a stop set from another caller reaches a transfer already in progress. Position
 * grows from the sender's progress events and is set to the file length on success. Failures
 * return false with the reason in the exception out parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Service.UpDownLoad.Drive;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 云盘（收藏）上传：the NSP service gives an upload address for the target path
    /// (GETUPLOADADDRESS), then the file is sent there with PUT.
    /// </summary>
    public class CloudCollectionUpLoad : UpLoadHelper
    {
        /// <summary>
        /// Set only while GetResponse runs and cleared right after, so a later IsStop assignment
        /// does not reach a finished sender.
        /// </summary>
        private DriveUploadHttp _upLoadHttp;
        private bool _isStop;

        public override bool IsStop
        {
            get
            {
                return _isStop;
            }
            set
            {
                _isStop = value;
                // The null check covers stops that arrive before the address is fetched or after
                // the transfer has ended.
                if (_upLoadHttp != null)
                {
                    _upLoadHttp.IsStop = value;
                }
            }
        }

        /// <summary>
        /// 上传文件到云盘目录（targetPath为云端目录）
        /// </summary>
        public override bool UpLoad(string sourcePath, string targetPath, long totalLength, string taskName,
            string originalFileLocalPath, string traceId, out TaskException exception, ref int isFastUpload,
            out string serverPath, out string currentFileUploadInfo, out string fileId)
        {
            serverPath = null;
            currentFileUploadInfo = "";
            fileId = "";
            FilePath = sourcePath;
            _totalLength = totalLength;
            exception = TaskException.None;
            if (!File.Exists(sourcePath))
            {
                exception = TaskException.LocalFIleNotExit;
                return false;
            }
            string name = string.IsNullOrEmpty(taskName) ? Path.GetFileName(sourcePath) : taskName;
            // Plain concatenation, so targetPath must end with a separator: "/docs/" and "a.txt"
            // give "/docs/a.txt", while "/docs" would give "/docsa.txt".
            string remotePath = targetPath + name;
            CloudDiskFileInfo.name = name;
            CloudDiskFileInfo.path = remotePath;
            // The size is read from disk here and not taken from totalLength, so it is the file's
            // size at upload time.
            CloudDiskFileInfo.blobSize = new FileInfo(sourcePath).Length;
            CloudDiskFileInfo.type = FileHelper.GetFileSuffix(sourcePath);
            CloudDiskFileInfo.timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            NSPResponse address = PCInterfaceFactory.Instance.HttpRequest<NSPResponse>(NSPRequestType.GETUPLOADADDRESS,
                new GetDownlodAttr(ShareData.UserInfo.AT, new List<string> { remotePath }), "POST");
            // The address request itself is not interrupted, so the stop flag is checked once it
            // returns, before any bytes are sent.
            if (IsStop)
            {
                return false;
            }
            if (address == null || address.successList == null || address.successList.Count == 0 || string.IsNullOrEmpty(address.successList[0].sslUrl))
            {
                WriteLog("获取上传地址失败");
                // A null reply is counted as a network failure; a reply without a usable sslUrl is
                // counted as a server error.
                exception = address == null ? TaskException.NetworkError : TaskException.ServerError;
                return false;
            }

            byte[] data = File.ReadAllBytes(sourcePath);
            // Reset to 0 because the progress handler below adds each reported length to it.
            Position = 0;
            // The sender starts with the current stop flag, so a stop that came in while the
            // address was fetched is not lost.
            _upLoadHttp = new DriveUploadHttp(address.successList[0].sslUrl, null) { IsStop = IsStop };
            _upLoadHttp.UpLoadedLengthChanged += length => Position += length;
            string status = _upLoadHttp.GetResponse(traceId, data);
            _upLoadHttp = null;
            if (IsStop)
            {
                return false;
            }
            // Both 200 and 201 count as success. An empty status is treated as no reply (network
            // error), and any other text is treated as a server error.
            if (status != "200" && status != "201")
            {
                WriteLog("上传文件失败：" + status);
                exception = string.IsNullOrEmpty(status) ? TaskException.NetworkError : TaskException.ServerError;
                return false;
            }
            // Set to the exact byte count so progress ends at the full length whatever the
            // reported increments added up to.
            Position = data.Length;
            serverPath = remotePath;
            return true;
        }
    }
}
