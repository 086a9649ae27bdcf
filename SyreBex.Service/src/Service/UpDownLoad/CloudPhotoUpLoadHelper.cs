/*
 * Uploads a photo or video into a cloud album. UpLoad hashes the file, reads its EXIF tags for
 * shooting time and orientation, and builds a CloudFileInfo. UploadFile then gets an upload
 * address for a generated object id, sends the bytes, and registers the file in the album with a
 * create request. On success UpLoad fills its out values and PCCallPortalGallery from the create
 * answer. IsStop is forwarded to the active sender, and every network step is followed by a stop
 * check, so a stopped task returns false with exception None.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using SyreBex.Service.UpDownLoad.Drive;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 云相册上传：upload address (bapi.cloudphoto.getUploadUrl), PUT of the file bytes, then
    /// cloudphoto.file.create in the album. Also reads the EXIF data the upload sends.
    /// </summary>
    public class CloudPhotoUpLoadHelper : UpLoadHelper
    {
        private const int ExifDateTimeOriginal = 0x9003;
        private const int ExifDateTime = 0x0132;
        private const int ExifOrientation = 0x0112;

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
                if (_upLoadHttp != null)
                {
                    _upLoadHttp.IsStop = value;
                }
            }
        }

        #region EXIF

        /// <summary>
        /// 读取图片的EXIF属性（按tag）；非图片或无法读取时为空
        /// </summary>
        public static Dictionary<int, PropertyItem> GetExifInstance(string path)
        {
            // Keyed by tag id; if an image repeats an id, the last item read wins.
            Dictionary<int, PropertyItem> exif = new Dictionary<int, PropertyItem>();
            try
            {
                // FileShare.ReadWrite lets the file be read while another process holds it open
                // for writing. The Image.FromStream flags turn off embedded colour management and
                // image-data validation, since only the property items are needed.
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (Image image = Image.FromStream(stream, false, false))
                {
                    foreach (PropertyItem item in image.PropertyItems)
                    {
                        exif[item.Id] = item;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a video or a non-image file, leaves the dictionary empty,
                // which GetCreateTime and GetRotateAngle treat as having no tags.
                LogHelper.WriteDebugLog("[CloudPhotoUpLoadHelper]no exif:" + ex.Message);
            }
            return exif;
        }

        /// <summary>
        /// 拍摄时间（毫秒）：EXIF DateTimeOriginal, then EXIF DateTime, else the file's last write
        /// time.
        /// </summary>
        public static long GetCreateTime(string path, Dictionary<int, PropertyItem> exif)
        {
            // This order makes DateTimeOriginal win over DateTime whenever both are present and
            // parse.
            foreach (int tag in new[] { ExifDateTimeOriginal, ExifDateTime })
            {
                PropertyItem item;
                DateTime time;
                // EXIF stores dates as ASCII text in the form "yyyy:MM:dd HH:mm:ss" with a
                // trailing NUL. Trimming NULs and spaces lets the exact format match; a tag whose
                // text does not parse is skipped.
                if (exif != null && exif.TryGetValue(tag, out item) && item.Value != null
                    && DateTime.TryParseExact(Encoding.ASCII.GetString(item.Value).TrimEnd('\0', ' '), "yyyy:MM:dd HH:mm:ss",
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                {
                    return TimeHelper.ConvertDateTimeToLong(time);
                }
            }
            // Used when neither tag exists or parses; the last-write time is in local time.
            return TimeHelper.ConvertDateTimeToLong(File.GetLastWriteTime(path));
        }

        /// <summary>
        /// EXIF方向值（"1"、"3"、"6"、"8"），无方向时为"1"
        /// </summary>
        public static string GetRotateAngle(Dictionary<int, PropertyItem> exif)
        {
            PropertyItem item;
            if (exif != null && exif.TryGetValue(ExifOrientation, out item) && item.Value != null && item.Value.Length >= 2)
            {
                // The first two bytes are read as an unsigned 16-bit value in the machine's byte
                // order.
                int orientation = BitConverter.ToUInt16(item.Value, 0);
                // Only the three rotations pass through; every other value, including the mirrored
                // orientations, is sent as "1".
                if (orientation == 3 || orientation == 6 || orientation == 8)
                {
                    return orientation.ToString();
                }
            }
            return "1";
        }

        #endregion

        /// <summary>
        /// 上传文件到相册（targetPath为相册ID）
        /// </summary>
        public override bool UpLoad(string sourcePath, string targetPath, long totalLength, string taskName,
            string originalFileLocalPath, string traceId, out TaskException exception, ref int isFastUpload,
            out string serverPath, out string currentFileUploadInfo, out string fileId)
        {
            serverPath = "";
            currentFileUploadInfo = "";
            fileId = "";
            FilePath = sourcePath;
            _totalLength = totalLength;
            if (!File.Exists(sourcePath))
            {
                exception = TaskException.UploadFileNoLongerExists;
                return false;
            }
            long size;
            // The same pass that computes the MD5 also returns the file size through size.
            string hash = FileHelper.GetFileMd5(sourcePath, out size);
            Dictionary<int, PropertyItem> exif = GetExifInstance(sourcePath);
            // Video is told from image only by the lower-cased extension, which includes the
            // leading dot, so UPLOADVIDEOFORMAT entries must use that form to match.
            bool isVideo = GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(Path.GetExtension(sourcePath).ToLower());
            CloudFileInfo fileInfo = new CloudFileInfo
            {
                fileName = string.IsNullOrEmpty(taskName) ? Path.GetFileName(sourcePath) : taskName,
                albumId = targetPath,
                hash = hash,
                size = size,
                createTime = GetCreateTime(sourcePath, exif),
                fileType = ((int)(isVideo ? FileType.Video : FileType.Image)).ToString(),
                expand = new Dictionary<string, string> { { "rotate", GetRotateAngle(exif) } },
            };
            // Besides returning the create answer, UploadFile writes the stored object id into
            // fileInfo.fileId, which is read just below.
            CreateFileResponse created = UploadFile(sourcePath, fileInfo, out exception);
            // Null covers both a failure and a stop; in the stop case exception stays None.
            if (created == null)
            {
                return false;
            }
            fileId = fileInfo.fileId;
            serverPath = created.uniqueId;
            SaveFileName = created.fileName;
            // Record for the portal gallery, combining the album id and local size with the
            // server's uniqueId and sdsctime; createTime is the millisecond value as text.
            PCCallPortalGallery = new PCCallPortalGallery
            {
                albumId = targetPath,
                uniqueId = created.uniqueId,
                size = (int)size,
                fileType = fileInfo.fileType,
                sdsctime = created.sdsctime,
                createTime = fileInfo.createTime.ToString(),
            };
            return true;
        }

        /// <summary>
        /// 上传一个文件：fileInfo.fileId is set to the object id the bytes were stored under. Returns
        /// the create answer, or null with the reason in exception (None when stopped).
        /// </summary>
        internal CreateFileResponse UploadFile(string localPath, CloudFileInfo fileInfo, out TaskException exception)
        {
            exception = TaskException.None;
            // The extension without its dot, lower-cased. "IMG.JPG" gives "jpg", which is used
            // both as a folder and as the suffix of the object id.
            string extension = Path.GetExtension(localPath).TrimStart('.').ToLower();
            // Produces "cloudphoto/jpg/yyyy/MM/dd/<32 hex digits>.jpg". The quoted slashes keep
            // the culture's date separator out, and the N format prints the Guid without hyphens,
            // so each upload gets its own object id.
            string objectId = string.Format("cloudphoto/{0}/{1}/{2:N}.{0}", extension, DateTime.Now.ToString("yyyy'/'MM'/'dd", CultureInfo.InvariantCulture), Guid.NewGuid());
            UpLoadUrl address = PCInterfaceFactory.Instance.HttpRequest<UpLoadUrl>(CloudPhotoInterfaceType.GetUpLoadUri,
                new UpLoadFiles { objectId = objectId, method = "PUT", clientIp = ShareData.ILocalIPv4 }, "POST");
            // Checked after the address request returns, because that request itself is not
            // interrupted.
            if (IsStop)
            {
                return null;
            }
            // Code 0 means success. A null reply counts as a network error; a non-zero code or a
            // missing url counts as a cloud error code.
            if (address == null || address.code != 0 || string.IsNullOrEmpty(address.url))
            {
                WriteLog("获取上传地址失败");
                exception = address == null ? TaskException.NetworkError : TaskException.CloudErrorCode;
                return null;
            }

            byte[] data = File.ReadAllBytes(localPath);
            Position = 0;
            // The headers returned with the address are sent with the upload.
            _upLoadHttp = new DriveUploadHttp(address.url, address.headers) { IsStop = IsStop };
            _upLoadHttp.UpLoadedLengthChanged += length => Position += length;
            string status = _upLoadHttp.GetResponse("", data);
            _upLoadHttp = null;
            if (IsStop)
            {
                return null;
            }
            // Unlike the cloud-disk upload, only 200 is accepted here; an empty status counts as
            // no reply.
            if (status != "200")
            {
                WriteLog("上传文件失败：" + status);
                exception = string.IsNullOrEmpty(status) ? TaskException.NetworkError : TaskException.ServerError;
                return null;
            }

            // Set only after the bytes are stored, so the create request names an object that
            // exists.
            fileInfo.fileId = objectId;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // The Lock-Token header is sent only when ShareData holds a token; otherwise the
            // header dictionary stays empty.
            if (!string.IsNullOrEmpty(ShareData.LockToken))
            {
                headers.Add("Lock-Token", ShareData.LockToken);
            }
            CreateFileResponse created = PCInterfaceFactory.Instance.HttpRequest<CreateFileResponse>(CloudPhotoInterfaceType.CreateFile,
                new CreateFileBody { fileInfo = fileInfo, galleryVer = ShareData.UserPropertiesShow.Version }, "POST", null, headers);
            // An answer with code 0 but no uniqueId is still a failure, since UpLoad needs the
            // uniqueId as serverPath.
            if (created == null || created.code != 0 || string.IsNullOrEmpty(created.uniqueId))
            {
                WriteLog("创建文件失败：" + (created == null ? "null" : created.code + " " + created.info));
                exception = created == null ? TaskException.NetworkError : TaskException.CloudErrorCode;
                return null;
            }
            // Set to the exact byte count so progress ends at the full length.
            Position = data.Length;
            WriteLog("上传完成");
            return created;
        }
    }
}
