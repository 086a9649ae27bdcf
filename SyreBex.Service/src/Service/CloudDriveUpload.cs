/*
 * Uploads a local file to a cloud drive in encrypted slices, and can resume an interrupted upload
 * from a saved breakpoint. UpLoad hashes the file with SHA-256 and reads the breakpoint JSON
 * passed in through originalFileLocalPath. It then reuses a saved upload plan or asks the server's
 * uploadStart endpoint for a new one. UploadAllSlice encrypts each slice, fetches a per-slice
 * upload address, sends the bytes through DriveUploadHttp and confirms the object, saving progress
 * to the UploadTask table after every slice. UploadComplete then wraps the file key under two user
 * keys and posts createComplete. IsStop is checked between steps and is forwarded to the slice
 * transfer in flight, and Position tracks progress for the base class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Utils;
using Newtonsoft.Json;
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;
using SyreBex.Service.UpDownLoad.Drive;
using System.Web;
using System.Resources;
using SyreBex.Service.OperationLog;
using FileInfo = System.IO.FileInfo;

namespace SyreBex.Service
{
    /// <summary>
    /// Drive-specific implementation of the UpLoadHelper contract; the inherited FilePath,
    /// _totalLength, Position and CloudDiskFileInfo members are the state it shares with the base
    /// class.
    /// </summary>
    public class CloudDriveUpload : UpLoadHelper
    {
        // upload http class
        private DriveUploadHttp _upLoadHttp;
        /// <summary>
        /// Cancellation flag read by UpLoad and UploadAllSlice between steps. The setter also
        /// pushes the value into the current DriveUploadHttp, so a slice transfer already running
        /// sees it. A transfer created after the flag changes does not get the value from here; the
        /// IsStop check before each slice covers that case.
        /// </summary>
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
        /// <summary>
        /// Backing field for IsStop; starts false so a new instance uploads until told to stop.
        /// </summary>
        private bool _isStop = false;
        /// <summary>
        /// set local file upload info
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="exception"></param>
        /// <returns></returns>
        private bool SetCloudDiskFileInfo(string sourcePath, string targetPath, out TaskException exception)
        {
            // Fills the inherited CloudDiskFileInfo from the local file. It never reports an
            // error, so exception is always NONE and the result is always true.
            exception = TaskException.NONE;
            CloudDiskFileInfo.name = Path.GetFileName(sourcePath);
            // The remote path is targetPath joined directly to the file name, with no separator
            // added, so "/docs/" plus "a.txt" gives "/docs/a.txt" but "/docs" would give
            // "/docsa.txt".
            CloudDiskFileInfo.path = targetPath + CloudDiskFileInfo.name;
            // Reading Length on a missing file throws FileNotFoundException, so callers must
            // ensure the file exists first.
            CloudDiskFileInfo.blobSize = new FileInfo(sourcePath).Length;
            CloudDiskFileInfo.type = FileHelper.GetFileSuffix(sourcePath);
            // Local time, formatted to the second.
            CloudDiskFileInfo.timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // No path here returns false.
            return true;
        }
        /// <summary>
        /// upload file
        /// </summary>
        /// <param name="sourcePath">file path</param>
        /// <param name="exception">error type</param>
        /// <param name="ServerPath">server file path</param>
        /// <param name="currentFileUploadInfo">all file upload info / json string</param>
        /// <param name="fileId">server file id</param>
        /// <returns></returns>
        public override bool UpLoad(string sourcePath, string targetPath, long totalLength, string taskName,
            string originalFileLocalPath, string traceId, out TaskException exception, ref int isFastUpload, out string ServerPath, out string currentFileUploadInfo, out string fileId)
        {
            // All out values get defaults first, so every early return leaves them defined: an
            // empty upload info, an empty id and a null server path.
            currentFileUploadInfo = "";
            fileId = "";
            ServerPath = null;
            // Stores the path and total length in inherited state that the base class uses for
            // progress reporting.
            FilePath = sourcePath;
            _totalLength = totalLength;
            ErrorModel error = new ErrorModel();
            FileInfo fi = new FileInfo(sourcePath);
            // encode targetPath and taskName
            string encodeParentFolder = EncoderHelper.UrlEncode(targetPath);
            string encodeTaskName = EncoderHelper.UrlEncode(taskName);
            // Existence is checked before hashing, because the SHA-256 read below would otherwise
            // fail on a missing file.
            if (!fi.Exists)
            {
                exception = TaskException.LocalFIleNotExit;
                // A missing file is reported to the operation log with the concrete class name
                // before returning LocalFIleNotExit.
                BiLogManager.Instance.OperateLog(UpLogType.UploadException, new Dictionary<string, object> {
                    {"msg",GetType().Name },
                    {"Exception","LocalFileNotExist" }
                });
                return false;
            }

            // Hashes the whole file. The digest is used to match a saved breakpoint and is sent as
            // the file hash to uploadStart and createComplete.
            string sha256File = FileHelper.GetSHA256Stream(sourcePath);

            // Stopping during the hash counts as a cancel: it returns false with NONE rather than
            // UpLoadFail.
            if (IsStop)
            {
                exception = TaskException.NONE;
                return false;
            }
            // Starts with an empty response whose items are null. If no resume applies, that null
            // list sends control into the fresh uploadStart branch below.
            DriveUpStartResponse driveUpStartResponse = new DriveUpStartResponse();

            //断点续传解析对象
            DriveBreakpointInfo driveBreakpointInfo;
            int alreadyUploadSliceNum = 0;
            string objectBucketId = "";
            string recordCursor = "";

            // The parameter holds the breakpoint JSON that UploadAllSlice produced as
            // currentFileUploadInfo, not a file path. A malformed string makes DeserializeObject
            // throw, and nothing in this method catches it.
            if (!string.IsNullOrEmpty(originalFileLocalPath))
            {
                driveBreakpointInfo = JsonConvert.DeserializeObject<DriveBreakpointInfo>(originalFileLocalPath);
                if (driveBreakpointInfo != null && driveBreakpointInfo.driveUpStartInfo != null &&
                    driveBreakpointInfo.driveUpStartInfo.recordCursor != null)
                {
                    // A saved cursor decides the path below: with a cursor, uploadStart is always
                    // called again and resume depends on the server's version.
                    recordCursor = driveBreakpointInfo.driveUpStartInfo.recordCursor;
                }

                // Without a cursor, resume needs the saved hash to equal the current file's hash
                // and at least one slice to be done. The saved plan is then reused as is, with no
                // new uploadStart call. For example, a saved count of 3 in a 10-item plan restarts
                // the loop at index 3.
                if (string.IsNullOrEmpty(recordCursor) && driveBreakpointInfo != null && driveBreakpointInfo.fileSha256 != null
                    && driveBreakpointInfo.fileSha256 == sha256File && driveBreakpointInfo.driveUpStartInfo != null && driveBreakpointInfo.alreadyUploadSliceNum > 0)
                {
                    //获取上次成功保存的文件位置
                    alreadyUploadSliceNum = driveBreakpointInfo.alreadyUploadSliceNum;
                    driveUpStartResponse = driveBreakpointInfo.driveUpStartInfo;
                    objectBucketId = driveBreakpointInfo.objectBucketId;
                }
            }

            //检查秒传是否可以断点续传
            if (!string.IsNullOrEmpty(recordCursor))
            {
                // With a cursor, uploadStart is called with that cursor. The saved progress is
                // kept only if the saved plan's version equals the new one. This branch compares
                // versions, not the file hash. If the versions differ, the fresh plan is uploaded
                // from slice 0.
                driveUpStartResponse = DrivePostUploadStart(sourcePath, targetPath, totalLength, taskName,
                recordCursor, sha256File, out exception);

                //判断秒传是否可以断点续传，只要有返回响应且与上次的返回响应一致则可以断点续传
                if (driveUpStartResponse != null && driveUpStartResponse.version != null && !string.IsNullOrEmpty(originalFileLocalPath))
                {
                    // Parses the same JSON again, because the earlier parse only served the
                    // no-cursor check.
                    driveBreakpointInfo = JsonConvert.DeserializeObject<DriveBreakpointInfo>(originalFileLocalPath);
                    if (driveBreakpointInfo != null && driveBreakpointInfo.driveUpStartInfo != null &&
                        driveBreakpointInfo.driveUpStartInfo.version != null &&
                        driveBreakpointInfo.driveUpStartInfo.version == driveUpStartResponse.version &&
                        driveBreakpointInfo.driveUpStartInfo != null && driveBreakpointInfo.alreadyUploadSliceNum > 0)
                    {
                        //获取上次保存的位置
                        alreadyUploadSliceNum = driveBreakpointInfo.alreadyUploadSliceNum;
                        // Replaces the fresh response with the saved plan so that the slice list,
                        // sync keys and objectIds match what was already sent.
                        driveUpStartResponse = driveBreakpointInfo.driveUpStartInfo;
                        objectBucketId = driveBreakpointInfo.objectBucketId;
                    }
                }

            }
            else if (driveUpStartResponse.items == null)
            {
                //初始文件上传
                driveUpStartResponse = DrivePostUploadStart(sourcePath, targetPath, totalLength, taskName,
                    recordCursor, sha256File, out exception);
            }

            // The response is now either a saved plan, a fresh plan, or null if uploadStart
            // failed; null skips straight to the failure handling below.
            if (driveUpStartResponse != null)
            {
                // Normalising to an empty string means the saved breakpoint JSON carries ""
                // instead of null. On the next run, IsNullOrEmpty treats it the same as having no
                // cursor.
                if (driveUpStartResponse.recordCursor == null)
                {
                    driveUpStartResponse.recordCursor = "";
                }
                //开始文件循环上传
                if (UploadAllSlice(sourcePath, driveUpStartResponse, alreadyUploadSliceNum, objectBucketId,
                    sha256File, targetPath, traceId, out exception, out currentFileUploadInfo, out fileId))
                {
                    // On success, currentFileUploadInfo and fileId come straight from
                    // UploadAllSlice.
                    return true;
                }
            }

            // A stop overrides whatever error UploadAllSlice reported, so a cancel is never
            // surfaced as a failed upload.
            if (IsStop)
            {
                // cancel
                exception = TaskException.NONE;
                return false;
            }
            //fail to upload
            exception = TaskException.UpLoadFail;
            // Any other outcome becomes UpLoadFail, including a null response from uploadStart,
            // which leaves exception at NONE.
            return false;
        }

        /// <summary>
        /// tag:2 :Notice the server upload into the file and get the upload source URL
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="targetPath"></param>
        /// <param name="totalLength"></param>
        /// <param name="taskName"></param>
        /// <param name="exception"></param>
        /// <returns></returns>
        private DriveUpStartResponse DrivePostUploadStart(string sourcePath,
            string targetPath, long totalLength, string taskName, string recordCursor, string uploadFileSha256, out TaskException exception)
        {
            // The size sent comes from the file on disk, not from the caller's totalLength.
            FileInfo fi = new FileInfo(sourcePath);
            // default false
            exception = TaskException.NONE;
            //decide upload strategy. if recordCursor not empty exist interface first,otherwise client upload,make sure synckey
            DriveUpStartRequest driveUpStartRequest = new DriveUpStartRequest()
            {
                fileSize = fi.Length,
                parentFolder = targetPath,
                fileHash = uploadFileSha256,
                fileSha256 = uploadFileSha256,
                attachmentsSize = new int[0],

            };
            // Relative path; PCInterfaceFactory adds the server base. fields=* asks for the full
            // plan, including uploadType, items, sliceSize, version and recordCursor.
            string url = "/drive/v1/objects/uploadStart?fields=*";

            // The cursor is appended exactly as passed in.
            if (!string.IsNullOrEmpty(recordCursor))
            {
                url += "&recordCursor=";
                url += recordCursor;
            }

            // A null result means the request failed; a non-null result is returned to UpLoad
            // unchanged.
            DriveUpStartResponse driveUpStartResponse = PCInterfaceFactory.Instance.HttpRequest<DriveUpStartResponse>(DriveRequestType.PostUploadStart, JsonConvert.SerializeObject(driveUpStartRequest), "POST", null, null, url);


            // On failure, and only when the migration check flag is set, the migration state is
            // queried. The response text is not used here, and the method still returns null with
            // exception NONE.
            if (driveUpStartResponse == null && ShareData.IsNeedCheckDataMigratingState)
            {
                string responseStr = "";
                DriveDataMigratingHandler driveDataMigratingHandler = new DriveDataMigratingHandler(InterfaceDescription.SyncServerUrl + url);
                driveDataMigratingHandler.CheckDriveDataMigratingState(DriveRequestType.PostUploadStart, out responseStr, JsonConvert.SerializeObject(driveUpStartRequest), "POST");
            }

            return driveUpStartResponse;
        }

        /// <summary>
        /// tag:3  upload all file and upload complete
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="totalLength"></param>
        /// <param name="upLoadPostUploadStartInfo"></param>
        /// <param name="alreadyUploadSliceNum"></param>
        /// <param name="usedObjectBucketId"></param>
        /// <param name="uploadFileSha256"></param>
        /// <param name="exception"></param>
        /// <returns></returns>
        private bool UploadAllSlice(string sourcePath, DriveUpStartResponse upLoadPostUploadStartInfo,
            int alreadyUploadSliceNum, string usedObjectBucketId, string uploadFileSha256,
            string parentFolder, string traceId, out TaskException exception, out string currentFileUploadInfo, out string fileId)
        {
            // Defaults for both out values, so the catch block and early failures return defined
            // values.
            fileId = "";
            currentFileUploadInfo = "";
            // Any exception thrown during encryption, file I/O or requests ends in UpLoadFail,
            // with the message written to the error log.
            try
            {
                //创建断点续传解析体
                DriveBreakpointInfo driveBreakpointInfo = new DriveBreakpointInfo()
                {
                    fileSha256 = uploadFileSha256,
                    alreadyUploadSliceNum = alreadyUploadSliceNum,
                    driveUpStartInfo = upLoadPostUploadStartInfo,
                    objectBucketId = usedObjectBucketId
                };
                // Empty on a first upload. It is filled from the first address response, then
                // reused for every later slice and for createComplete.
                string currentObjectBucketId = usedObjectBucketId;

                // The initial breakpoint is returned even if the first slice fails, so the caller
                // always gets a resumable state string.
                currentFileUploadInfo = JsonConvert.SerializeObject(driveBreakpointInfo);
                // Reset to NONE; only an explicit failure path sets UpLoadFail.
                exception = TaskException.NONE;

                // HMAC-SHA256 over the file keyed by the user's key yields 32 bytes: the first 16
                // become the IV and the last 16 become the AES key. Both depend only on file
                // content and user key, so a resumed upload encrypts the remaining slices the same
                // way the earlier ones were encrypted.
                byte[] fekHex = FileHelper.GetHmacSHA256(sourcePath, Encoding.UTF8.GetBytes(ShareData.UserInfo.G_HMAC_MK1_KEY));
                byte[] ivHex = new byte[16];
                byte[] backUpFek = new byte[16];
                Array.Copy(fekHex, ivHex, 16);
                Array.Copy(fekHex, 16, backUpFek, 0, 16);
                FileInfo info = new FileInfo(sourcePath);

                // The MIME type is computed once and sent with createComplete on both paths.
                string mimeType = FileHelper.GetFileMimeType(sourcePath);

                // "client" means the server expects the bytes to be sent. Each entry in items
                // describes one slice to upload and confirm.
                if (string.Compare(upLoadPostUploadStartInfo.uploadType, "client") == 0)
                {
                    // A client plan without items cannot be uploaded and falls through to
                    // UpLoadFail.
                    if (upLoadPostUploadStartInfo.items != null)
                    {
                        //date data load
                        FragmentInfo fragmentInfo = new FragmentInfo();
                        // Byte offset of the current slice; it is recomputed from the slice index,
                        // so resuming needs no saved offset.
                        long currentStartPiont = 0;
                        // One read stream serves the whole loop and is closed on every return
                        // inside it, including cancel and failure.
                        using (FileStream fileStream = info.OpenRead())
                        {

                            int i;
                            // Starts at the saved slice count. If that count is already at or past
                            // the item count, no slices are sent and control goes straight to
                            // UploadComplete.
                            for (i = alreadyUploadSliceNum; i < upLoadPostUploadStartInfo.items.Length; i++)
                            {
                                //设置当前已上传的数据总量，计算百分比时需要
                                currentStartPiont = (long)(i * upLoadPostUploadStartInfo.sliceSize);
                                Position = currentStartPiont;
                                fileStream.Seek(currentStartPiont, SeekOrigin.Begin);

                                //get next slice data
                                int currentBufferSize = 0;
                                // Every slice except the last is exactly sliceSize long. The last
                                // slice takes the remainder: a 10,000,000-byte file with three
                                // 4194304-byte slices gives 10,000,000 − 8,388,608 = 1,611,392
                                // bytes.
                                if (upLoadPostUploadStartInfo.items.Length - i > 1)//middle slice
                                {
                                    currentBufferSize = (int)upLoadPostUploadStartInfo.sliceSize;
                                }
                                else//last slice
                                {
                                    currentBufferSize = (int)(info.Length - i * upLoadPostUploadStartInfo.sliceSize);
                                }
                                byte[] buff = new byte[currentBufferSize];
                                fileStream.Read(buff, 0, currentBufferSize);

                                //source
                                byte[] originalByteHash = buff;
                                //encrypt hash
                                byte[] encryptKeyHash = AESCBCUtils.EncryptNoHead(originalByteHash, backUpFek, ivHex);
                                // Ratio of encrypted to plain size for this slice. It is passed
                                // with the encrypted bytes to the HTTP upload call.
                                double progressRatio = ((double)encryptKeyHash.Length / (double)originalByteHash.Length);

                                //Release memory,del byte
                                buff = null;
                                //object read md5
                                string objectReadMd5 = FileHelper.GetMD5Hash(encryptKeyHash);
                                //object read sha256
                                string objectReadSha256 = FileHelper.GetSha256Hash(encryptKeyHash);
                                // One FragmentInfo is reused and fully overwritten for each slice.
                                // Object size, sync key, timestamp and objectId come from the
                                // server's item, not from the encrypted buffer.
                                fragmentInfo.loadType = "upload";
                                fragmentInfo.objectSize = upLoadPostUploadStartInfo.items[i].length.ToString();
                                fragmentInfo.syncKey = upLoadPostUploadStartInfo.items[i].synckey;
                                fragmentInfo.timeStamp = upLoadPostUploadStartInfo.items[i].time;
                                fragmentInfo.contentMd5 = objectReadMd5;
                                fragmentInfo.contentSha256 = objectReadSha256;
                                fragmentInfo.objectId = upLoadPostUploadStartInfo.items[i].objectId;


                                // Checked after encrypting and before any network call, so a stop
                                // between slices sends nothing more.
                                if (IsStop)
                                {
                                    // cancel
                                    exception = TaskException.NONE;
                                    return false;
                                }

                                //Get the Object URL
                                string url = SetUrlGetUploadAddress(fragmentInfo, currentObjectBucketId, upLoadPostUploadStartInfo.recordCursor);
                                // The address response supplies the target URL and the headers to
                                // send. A null response goes to the else branch and fails the
                                // upload.
                                GetObsAddressRespone getObsAddressRespone = PCInterfaceFactory.Instance.HttpRequest<GetObsAddressRespone>(DriveRequestType.GetObsAddress, null, "Get", null, null, url);

                                if (getObsAddressRespone != null)
                                {
                                    // The first address response fixes the bucket, and it is also
                                    // written into the breakpoint. A resumed run then passes it
                                    // back as usedObjectBucketId and keeps using the same bucket.
                                    if (string.IsNullOrEmpty(currentObjectBucketId))
                                    {
                                        currentObjectBucketId = getObsAddressRespone.objectBucketId;
                                        driveBreakpointInfo.objectBucketId = currentObjectBucketId;
                                    }

                                    //direct upload 
                                    if (!InstallMentUpLoad(getObsAddressRespone, encryptKeyHash, progressRatio))
                                    {
                                        //失败时查询迁移状态
                                        if (ShareData.IsNeedCheckDataMigratingState)
                                        {
                                            // After a failed transfer, the migration state is
                                            // queried when the flag is set. The response is not
                                            // used, and the result is still a failure.
                                            string responseStr = "";
                                            DriveDataMigratingHandler driveDataMigratingHandler = new DriveDataMigratingHandler(InterfaceDescription.SyncServerUrl + url);
                                            driveDataMigratingHandler.CheckDriveDataMigratingState(DriveRequestType.GetObsAddress, out responseStr, "", "Get");
                                        }
                                        exception = TaskException.UpLoadFail;
                                        return false;
                                    }


                                    // Each uploaded object must be confirmed before it counts. A
                                    // failed confirmation fails the upload and does not advance
                                    // the saved slice count.
                                    if (!ObjectUpLoadComplete(fragmentInfo, getObsAddressRespone, currentObjectBucketId,
                                        upLoadPostUploadStartInfo.items[i].length, upLoadPostUploadStartInfo.recordCursor))
                                    {
                                        //ObjectUpLoadComplete fail
                                        exception = TaskException.UpLoadFail;
                                        return false;
                                    }

                                    // Progress is recorded as i + 1 only after both the transfer
                                    // and the confirmation succeed, so a resume restarts at the
                                    // first unconfirmed slice.
                                    driveBreakpointInfo.alreadyUploadSliceNum = i + 1;
                                    currentFileUploadInfo = JsonConvert.SerializeObject(driveBreakpointInfo);
                                    // Saves the breakpoint JSON in OriginalFileLocalPath of the
                                    // UploadTask row whose TransferId is traceId. Single quotes
                                    // are doubled by EscapeSqlText because the values are placed
                                    // inside quoted literals.
                                    string sql = string.Format("UPDATE UploadTask SET OriginalFileLocalPath = '{0}' WHERE TransferId = '{1}'", EscapeSqlText(currentFileUploadInfo), EscapeSqlText(traceId));
                                    // The write is started asynchronously and not awaited, so the
                                    // next slice begins without waiting for it.
                                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(sql);

                                }
                                else
                                {
                                    //网盘迁移中
                                    if (ShareData.IsNeedCheckDataMigratingState)
                                    {
                                        // Without an upload address and with the migration flag
                                        // set, the migration state is queried. A response
                                        // containing PARAM_INVALID clears the saved breakpoint so
                                        // the next attempt starts with no resume data.
                                        DriveDataMigratingHandler driveDataMigratingHandler = new DriveDataMigratingHandler(InterfaceDescription.SyncServerUrl + url);
                                        string responseStr = "";
                                        driveDataMigratingHandler.CheckDriveDataMigratingState(DriveRequestType.GetObsAddress, out responseStr, "", "Get");
                                        if (!string.IsNullOrEmpty(responseStr) && responseStr.Contains("PARAM_INVALID"))
                                        {
                                            currentFileUploadInfo = "";
                                            string sql = string.Format("UPDATE UploadTask SET OriginalFileLocalPath = '{0}' WHERE TransferId = '{1}'", EscapeSqlText(currentFileUploadInfo), EscapeSqlText(traceId));
                                            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(sql);
                                        }
                                    }

                                    //GetObsAddr failed
                                    exception = TaskException.UpLoadFail;
                                    // A failed address lookup always ends the upload, whatever the
                                    // migration check found.
                                    return false;
                                }
                            }

                            // After the last slice, the file is registered with its wrapped key,
                            // IV, hash, MIME type, bucket and cursor. Only this call provides the
                            // file id.
                            if (UploadComplete(backUpFek, ivHex, upLoadPostUploadStartInfo, info.Name,
                                info.Length, uploadFileSha256, mimeType, parentFolder, currentObjectBucketId, upLoadPostUploadStartInfo.recordCursor, out string uploadCompleteFileId))
                            {
                                // The id may be empty if the server's response had no id, yet the
                                // upload still counts as successful.
                                fileId = uploadCompleteFileId;
                                return true;
                            }
                            //up fail
                            exception = TaskException.UpLoadFail;
                            // A createComplete failure is reported as UpLoadFail. The saved
                            // breakpoint still shows every slice done, so a resume goes straight
                            // back to completion.
                            return false;
                        }
                    }
                    //up fail
                    exception = TaskException.UpLoadFail;
                    // Reached only for a client plan whose items are null.
                    return false;
                }
                else if (string.Compare(upLoadPostUploadStartInfo.uploadType, "exist") == 0)
                {
                    //Set upload progress condition
                    if (UploadComplete(backUpFek, ivHex, upLoadPostUploadStartInfo, info.Name,
                                info.Length, uploadFileSha256, mimeType, parentFolder, currentObjectBucketId, upLoadPostUploadStartInfo.recordCursor, out string uploadCompleteFileId))
                    {
                        // The "exist" plan sends no bytes, so progress jumps to the full file
                        // length once registration succeeds.
                        Position = info.Length;
                        fileId = uploadCompleteFileId;
                        return true;
                    }
                    // Registration failed for an already-present file.
                    exception = TaskException.UpLoadFail;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Catches everything thrown in the try block; only the message is logged.
                exception = TaskException.UpLoadFail;
                LogHelper.WriteErrorLog(ex.Message);
                return false;
            }
            // Reached when uploadType is neither "client" nor "exist". Exception stays NONE here,
            // and UpLoad turns it into UpLoadFail unless stopped.
            return false;
        }

        /// <summary>
        /// Doubles each single quote for use inside a SQL string literal; for example, a'b becomes
        /// a''b. Null is returned unchanged.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// upload obs complete
        /// </summary>
        /// <returns></returns>
        private bool ObjectUpLoadComplete(FragmentInfo fragmentInfo, GetObsAddressRespone getObsAddressRespone,
            string currentObjectBucketId, long fileSize, string recordCursor)
        {
            // Confirmation body for one object: the bucket, the item's length, the item's
            // timestamp, a fixed body text, a "200" code, and the headers returned with the upload
            // address.
            UploadCompleteRequest uploadCompleteRequest = new UploadCompleteRequest()
            {
                objectBucketId = currentObjectBucketId,
                objectSize = fileSize,
                timeStamp = fragmentInfo.timeStamp,
                uploadResponseBody = "string",
                uploadResponseCode = "200",
                uploadResponseHeaders = getObsAddressRespone.headers
            };

            // Builds a relative URL; PCInterfaceFactory resolves it against the server.
            string url = SetQueryUrl(fragmentInfo.objectId, recordCursor);
            DriveObjectCreateComplete driveObjectCreateComplete = PCInterfaceFactory.Instance.
                HttpRequest<DriveObjectCreateComplete>(DriveRequestType.ObjectCreateComplete,
                JsonConvert.SerializeObject(uploadCompleteRequest), "POST", null, null, url);
            // The migration check runs only on a null response with the flag set. Its text is not
            // used.
            if (driveObjectCreateComplete == null && ShareData.IsNeedCheckDataMigratingState)
            {
                string responseStr = "";
                DriveDataMigratingHandler driveDataMigratingHandler = new DriveDataMigratingHandler(InterfaceDescription.SyncServerUrl + url);
                driveDataMigratingHandler.CheckDriveDataMigratingState(DriveRequestType.ObjectCreateComplete, out responseStr, JsonConvert.SerializeObject(uploadCompleteRequest), "POST");
            }

            // Success means only that a non-null response came back; its fields are not inspected.
            if (driveObjectCreateComplete == null)
            {
                return false;
            }
            return true;
        }

        private string SetQueryUrl(string objectId, string recordCursor)
        {
            // Both the objectId and the cursor are URL-encoded. For example, objectId "a b"
            // becomes "/drive/v1/objects/a+b/uploadComplete". The query is added only when a
            // cursor exists.
            string url = "";
            url += string.Format("/drive/v1/objects/{0}/uploadComplete", HttpUtility.UrlEncode(objectId));
            if (!string.IsNullOrEmpty(recordCursor))
            {
                url += "?";
                url += "recordCursor=";
                url += HttpUtility.UrlEncode(recordCursor);
            }

            // The URL is relative, without the server base.
            return url;
        }

        /// <summary>
        /// upload complete
        /// </summary>
        /// <returns></returns>
        private bool UploadComplete(byte[] fekHex, byte[] ivHex, DriveUpStartResponse upLoadPostUploadStartInfo,
            string name, long fileSize, string uploadFileSha256, string mimeType, string parentFolder,
            string currentObjectBucketId, string recordCursor, out string fileId)
        {
            // Stays empty unless a 200 response carries an id.
            fileId = "";
            try
            {
                // Collects every item's objectId in slice order for the client request, or for the
                // optional object list of the exist request.
                List<string> objectIdList = new List<string>();
                string enkid = "";
                string deviceKeyUuid = "";

                // The buffers hold the 16-byte IV followed by the encrypted key. The 16-byte key
                // becomes a 32-character hex string; if encryption pads that to 48 bytes, the 64
                // bytes are filled exactly. Longer output would make CopyTo throw, which is caught
                // below.
                byte[] encFek = new byte[64];
                byte[] encFekSe = new byte[64];

                //获取fek加密后的密文
                byte[] aesFek = AESCBCUtils.EncryptNoHead(Encoding.UTF8.GetBytes(BitConverter.ToString(fekHex, 0).Replace("-", string.Empty)), ShareData.UserInfo.G_SyncUserKey, ivHex);

                //获取se-fek加密后的密文,iv固定，不在文件上传时变化
                byte[] aesFekSe = AESCBCUtils.
                    AES_CBC_256_Encrypt(Encoding.UTF8.GetBytes(BitConverter.ToString(fekHex, 0).Replace("-", string.Empty)),
                    ShareData.UserInfo.G_SyncUserKey_Sefek, ivHex);

                // Both envelopes share the same layout: IV first, then the ciphertext. The same IV
                // is used for both.
                ivHex.CopyTo(encFek, 0);
                ivHex.CopyTo(encFekSe, 0);

                // The ciphertext starts right after the IV, at offset 16.
                aesFek.CopyTo(encFek, ivHex.Length);
                aesFekSe.CopyTo(encFekSe, ivHex.Length);

                //加密后的fek密文
                string encFekStr = BitConverter.ToString(encFek, 0).Replace("-", string.Empty);
                string encFekSeStr = BitConverter.ToString(encFekSe, 0).Replace("-", string.Empty);

                string IVBase64 = Convert.ToBase64String(ShareData.UserInfo.G_SyncUserKey);

                // Scans the user's keys. The last key of type 1 gives the uuid for the first
                // envelope and the last of type 3 gives the uuid for the second. Either stays
                // empty if no key of that type exists.
                foreach (EncryptedKeyModel item in ShareData.UserInfo.UserKeysInfo.keys)
                {
                    if (item.keyType == 1)
                    {
                        enkid = item.keyUuid;
                    }
                    if (item.keyType == 3)
                    {
                        deviceKeyUuid = item.keyUuid;
                    }
                }

                // No object list is built for a plan without items, which is typical of the exist
                // path.
                if (upLoadPostUploadStartInfo.items != null && upLoadPostUploadStartInfo.items.Length != 0)
                {
                    foreach (SliceItem item in upLoadPostUploadStartInfo.items)
                    {
                        objectIdList.Add(item.objectId);
                    }
                }


                // A single length attribute carrying the plain file size, shared by both request
                // shapes.
                List<CompleteAttributes> attributes = new List<CompleteAttributes>()
                {
                    new CompleteAttributes()
                    {
                        name="length",
                        length=fileSize
                    }
                };

                // Two copies of the same file key. The fekHex parameter receives the second half
                // of the HMAC, so this is the key that encrypted the slices. One copy is wrapped
                // with the sync user key, tagged AES_128 and type 1; the other is wrapped with the
                // se-fek key, tagged AES_256 and type 3.
                List<CompleteEncFekList> encFekList = new List<CompleteEncFekList>()
                {
                    new CompleteEncFekList()
                    {
                        IV=BitConverter.ToString(ivHex, 0).Replace("-", string.Empty),
                        encFek=BitConverter.ToString(encFek, 0).Replace("-", string.Empty),
                        fekEncType="AES_128",
                        keyType=1,
                        keyUuid=enkid,
                    },
                    new CompleteEncFekList()
                    {
                        IV=BitConverter.ToString(ivHex, 0).Replace("-", string.Empty),
                        encFek=BitConverter.ToString(encFekSe, 0).Replace("-", string.Empty),
                        fekEncType="AES_256",
                        keyType=3,
                        keyUuid=deviceKeyUuid,
                    }
                };

                // Client plan: the request names the bucket and every objectKey, in slice order,
                // so the server can assemble the file. The md5 field carries the same SHA-256 hex
                // string as sha256.
                if (string.Compare(upLoadPostUploadStartInfo.uploadType, "client") == 0)
                {
                    DriveCreateCompleteRequest driveCreateCompleteRequest = new DriveCreateCompleteRequest()
                    {
                        favorite = false,
                        description = "",
                        encFekList = encFekList,
                        fileName = name,
                        md5 = uploadFileSha256,
                        mimeType = mimeType,
                        objectInfoList = new List<CompleteObjectInfoList>()
                        {
                            new CompleteObjectInfoList()
                            {
                                attributes = attributes,
                                objectBucketId = currentObjectBucketId,
                                objectKeys = objectIdList,
                                sliceSize = upLoadPostUploadStartInfo.sliceSize
                            }
                        },
                        parentFolder = new List<string>()
                        {
                            parentFolder
                        },
                        sha256 = uploadFileSha256,
                        size = fileSize,
                    };



                    // The loop starts as if a 403 had arrived, so it runs once. It repeats only
                    // through the continue taken on a same-name conflict; every other outcome
                    // leaves via shouldDoNext or a return.
                    bool shouldDoNext = true;
                    int statusCode = 403;

                    while (statusCode == 403 & shouldDoNext)
                    {
                        // An absolute URL built from SyncServerUrl, because
                        // DriveCreateCompleteHttp takes the full address, unlike the relative
                        // paths used elsewhere.
                        string reqUrl = InterfaceDescription.SyncServerUrl + "/drive/v1/files/createComplete?fields=id,fileName,category,mimeType,parentFolder,contentVersion";
                        if (!string.IsNullOrEmpty(recordCursor))
                        {
                            reqUrl += "&recordCursor=";
                            reqUrl += HttpUtility.UrlEncode(recordCursor);
                        }

                        DriveCreateCompleteHttp driveCreateCompleteHttp = new DriveCreateCompleteHttp(reqUrl);

                        // Returns the body and sets the status code and any error text. The full
                        // request body and response are written to the network log.
                        string completeResult = driveCreateCompleteHttp.GetCreateCompleteResponse(DriveRequestType.CreateComplete, JsonConvert.SerializeObject(driveCreateCompleteRequest), out statusCode, out string errorMessage);
                        // 上传日志 (Upload log)
                        LogHelper.WriteNetLog("[DriveCreateComplete]:RequestBody:" + JsonConvert.SerializeObject(driveCreateCompleteRequest) + "ResponseData:" + statusCode + completeResult);
                        // 上传成功 (Upload successful)
                        if (statusCode == 200)
                        {
                            // Any 200 counts as success, even if the body has no id.
                            DriveCreateCompletResponse driveCreateCompleteResponse = JsonConvert.DeserializeObject<DriveCreateCompletResponse>(completeResult);
                            if (driveCreateCompleteResponse != null && driveCreateCompleteResponse.id != null)
                            {
                                fileId = driveCreateCompleteResponse.id;
                            }
                            return true;
                        }
                        if (statusCode == 403)
                        {
                            //检查是否有同名文件
                            DriveCreateErrorReponse driveCreateErrorReponse = JsonConvert.DeserializeObject<DriveCreateErrorReponse>(errorMessage);
                            if (driveCreateErrorReponse != null && driveCreateErrorReponse.error != null && driveCreateErrorReponse.error.errorDetail != null &&
                                driveCreateErrorReponse.error.errorDetail.Count > 0 && driveCreateErrorReponse.error.errorDetail[0].reason != null &&
                                driveCreateErrorReponse.error.errorDetail[0].reason.Contains("SAME_FILENAME_NOT_ALLOWED"))
                            {
                                //文件重命名，重新调用接口
                                LogHelper.WriteErrorLog("SAME_FILENAME_NOT_ALLOWED");
                                BiLogManager.Instance.OperateLog(UpLogType.UploadException, new Dictionary<string, object> {
                                    {"File Create Complete Normal！","SAME_FILENAME_NOT_ALLOWED" }
                                });
                                // A same-name conflict renames the file and repeats the call.
                                // statusCode is still 403 and shouldDoNext still true, so this
                                // continues while the server keeps reporting the conflict.
                                driveCreateCompleteRequest.fileName = FileHelper.RenameFileName(driveCreateCompleteRequest.fileName);
                                continue;
                            }
                            else if (driveCreateErrorReponse != null && driveCreateErrorReponse.error != null && driveCreateErrorReponse.error.errorDetail != null &&
                                driveCreateErrorReponse.error.errorDetail.Count > 0 && driveCreateErrorReponse.error.errorDetail[0].reason != null &&
                                driveCreateErrorReponse.error.errorDetail[0].reason.Contains("DATA_MIGRATING"))
                            {
                                //迁移中，弹窗提醒暂停文件后续上传，通知服务端不再发送SOCKET清除迁移状态，将迁移状态设置到ShareData中
                                LogHelper.WriteErrorLog("DATA_MIGRATING");
                                BiLogManager.Instance.OperateLog(UpLogType.UploadException, new Dictionary<string, object> {
                                    {"Upload Failed,The Reason is:","DATA_MIGRATING" }
                                });
                                // Migration: opens the migration window if an app is present and
                                // sets the flag on the user info. This iteration then ends as a
                                // failure.
                                AppManager.Instance.App?.OpenDataMigratingWindow();
                                ShareData.UserInfo.DoPreDataMigrating = true;
                            }
                        }
                        // Any non-200 result other than a same-name 403 ends the loop.
                        shouldDoNext = false;
                    }
                    // Client registration failed.
                    return false;
                }
                else if (string.Compare(upLoadPostUploadStartInfo.uploadType, "exist") == 0)
                {
                    // Exist plan: the server already holds the content. This request also sends
                    // recycled and fileSize, and it carries objectKeys only when the plan listed
                    // items.
                    DriveExistCreateCompleteRequest driveExistCreateCompleteRequest = new DriveExistCreateCompleteRequest()
                    {
                        favorite = false,
                        description = "",
                        encFekList = encFekList,
                        fileName = name,
                        md5 = uploadFileSha256,
                        parentFolder = new List<string>()
                        {
                            parentFolder
                        },
                        sha256 = uploadFileSha256,
                        size = fileSize,
                        recycled = false,
                        mimeType = mimeType,
                        fileSize = fileSize,
                    };


                    // An object list is attached only when the plan had items; otherwise the
                    // request has no objectInfoList.
                    if (objectIdList.Count > 0)
                    {
                        driveExistCreateCompleteRequest.objectInfoList = new List<ExistCompleteObjectInfoList>();
                        ExistCompleteObjectInfoList objectInfo = new ExistCompleteObjectInfoList();
                        objectInfo.objectKeys = objectIdList;
                        objectInfo.sliceSize = upLoadPostUploadStartInfo.sliceSize;
                        objectInfo.attributes = attributes;
                        driveExistCreateCompleteRequest.objectInfoList.Add(objectInfo);
                    }
                    bool shouldDoNext = true;
                    int statusCode = 403;
                    // Same single-pass-plus-rename loop as the client path, with the same stop
                    // rules.
                    while (statusCode == 403 & shouldDoNext)
                    {
                        string reqUrl = InterfaceDescription.SyncServerUrl + "/drive/v1/files/createComplete?fields=id,fileName,category,mimeType,parentFolder,contentVersion";
                        if (!string.IsNullOrEmpty(recordCursor))
                        {
                            reqUrl += "&recordCursor=";
                            reqUrl += HttpUtility.UrlEncode(recordCursor);
                        }
                        DriveCreateCompleteHttp driveCreateCompleteHttp = new DriveCreateCompleteHttp(reqUrl);

                        // Same call as the client path, with the exist request body.
                        string completeResult = driveCreateCompleteHttp.GetCreateCompleteResponse(DriveRequestType.CreateComplete, JsonConvert.SerializeObject(driveExistCreateCompleteRequest), out statusCode, out string errorMessage);
                        // 上传日志 (Upload log)
                        LogHelper.WriteNetLog("[DriveCreateComplete]:RequestBody:" + JsonConvert.SerializeObject(driveExistCreateCompleteRequest) + "ResponseData:" + statusCode + completeResult);
                        // 上传成功 (Upload successful)
                        if (statusCode == 200)
                        {
                            // Any 200 counts as success, even if the body has no id.
                            DriveCreateCompletResponse driveCreateCompleteResponse = JsonConvert.DeserializeObject<DriveCreateCompletResponse>(completeResult);
                            if (driveCreateCompleteResponse != null && driveCreateCompleteResponse.id != null)
                            {
                                fileId = driveCreateCompleteResponse.id;
                            }
                            return true;
                        }
                        if (statusCode == 403)
                        {
                            //检查是否有同名文件
                            DriveCreateErrorReponse driveCreateErrorReponse = JsonConvert.DeserializeObject<DriveCreateErrorReponse>(errorMessage);
                            if (driveCreateErrorReponse != null && driveCreateErrorReponse.error != null && driveCreateErrorReponse.error.errorDetail != null &&
                                driveCreateErrorReponse.error.errorDetail.Count > 0 && driveCreateErrorReponse.error.errorDetail[0].reason != null &&
                                driveCreateErrorReponse.error.errorDetail[0].reason.Contains("SAME_FILENAME_NOT_ALLOWED"))
                            {
                                //文件重命名，重新调用接口
                                LogHelper.WriteErrorLog("SAME_FILENAME_NOT_ALLOWED");
                                BiLogManager.Instance.OperateLog(UpLogType.UploadException, new Dictionary<string, object> {
                                    {"File Create Complete Fast！","SAME_FILENAME_NOT_ALLOWED" }
                                });
                                // Renames and retries, exactly as in the client path.
                                driveExistCreateCompleteRequest.fileName = FileHelper.RenameFileName(driveExistCreateCompleteRequest.fileName);
                                continue;
                            }
                            else if (driveCreateErrorReponse != null && driveCreateErrorReponse.error != null && driveCreateErrorReponse.error.errorDetail != null &&
                                driveCreateErrorReponse.error.errorDetail.Count > 0 && driveCreateErrorReponse.error.errorDetail[0].reason != null &&
                                driveCreateErrorReponse.error.errorDetail[0].reason.Contains("DATA_MIGRATING"))
                            {
                                //迁移中，弹窗提醒暂停文件后续上传，通知服务端不再发送SOCKET清除迁移状态，将迁移状态设置到ShareData中
                                LogHelper.WriteErrorLog("DATA_MIGRATING");
                                BiLogManager.Instance.OperateLog(UpLogType.UploadException, new Dictionary<string, object> {
                                    {"Upload Failed,The Reason is:","DATA_MIGRATING" }
                                });
                                // Opens the migration window and sets the flag; the call then
                                // fails.
                                AppManager.Instance.App?.OpenDataMigratingWindow();
                                ShareData.UserInfo.DoPreDataMigrating = true;
                            }
                        }
                        // Any non-200 result other than a same-name 403 ends the loop.
                        shouldDoNext = false;
                    }
                }
                // Reached after a failed exist registration, or when uploadType matches neither
                // known value.
                return false;
            }
            catch (Exception ex)
            {
                // Exceptions, including a CopyTo overflow or missing user keys, are logged with a
                // prefix and reported as failure.
                LogHelper.WriteErrorLog("UploadComplete:" + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// install up load
        /// </summary>
        /// <param name="getObsAddressResponse"></param>
        /// <param name="buff"></param>
        /// <param name="progressRatio"></param>
        /// <param name="exception"></param>
        /// <returns></returns>
        private bool InstallMentUpLoad(GetObsAddressRespone getObsAddressResponse, byte[] buff, double progressRatio)
        {
            // Fixed timeout passed to each slice transfer.
            int timeOut = 100000;
            // A new transfer object is made for every slice and kept in the field, so the IsStop
            // setter can reach the one that is running.
            _upLoadHttp = new DriveUploadHttp(getObsAddressResponse.url, getObsAddressResponse.headers);

            // Each reported chunk is added to Position, which UploadAllSlice set to the slice's
            // start offset.
            _upLoadHttp.UpLoadedLengthChanged += delegate (long length) { Position += length; };
            // Sends the encrypted bytes to the address's URL with its headers.
            string responseResult = _upLoadHttp.GetResponse("", buff, timeOut, progressRatio);

            // Success is only the exact string "200"; any other result fails the slice.
            if (responseResult == "200")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// get adress
        /// </summary>
        /// <param name="fragmentInfo"></param>
        /// <param name="objectBucketId"></param>
        /// <returns></returns>
        private string SetUrlGetUploadAddress(FragmentInfo fragmentInfo, string objectBucketId, string recordCursor)
        {
            // Builds a relative URL: the objectId is encoded into the path, then key=value pairs
            // are joined with "&".
            string url = "";
            url += string.Format("/drive/v1/objects/{0}/obsAddress?",HttpUtility.UrlEncode(fragmentInfo.objectId));
            // Only syncKey arrives URL-encoded; the other values are inserted as they are.
            Dictionary<string, string> postUrlArray = GetUploadObsAddressRequestQuery(fragmentInfo);
            foreach (KeyValuePair<string, string> pair in postUrlArray)
            {
                url += pair.Key;
                url += "=";
                url += pair.Value;
                url += "&";
            }

            // The cursor is URL-encoded and followed by "&", so when no bucket is known the URL
            // ends in "&".
            if (!string.IsNullOrEmpty(recordCursor))
            {
                url += "recordCursor=";
                url += HttpUtility.UrlEncode(recordCursor);
                url += "&";
            }

            // The bucket is added last and unencoded. For example,
            // "...&timeStamp=T&objectBucketId=B" results once a bucket is known.
            if (!string.IsNullOrEmpty(objectBucketId))
            {
                url += "objectBucketId=";
                url += objectBucketId;
            }
            return url;

        }

        private Dictionary<string, string> GetUploadObsAddressRequestQuery(FragmentInfo fragmentInfo)
        {
            // Query values for one slice's address request. syncKey is encoded here, and the
            // remaining values are used exactly as stored in fragmentInfo.
            Dictionary<string, string> uploadObsAddressRequestQuery = new Dictionary<string, string>()
            {
                { "loadType" ,fragmentInfo.loadType},
                { "objectSize" ,fragmentInfo.objectSize},
                { "contentMd5" ,fragmentInfo.contentMd5},
                { "contentSha256" ,fragmentInfo.contentSha256},
                { "syncKey" ,HttpUtility.UrlEncode(fragmentInfo.syncKey)},
                { "timeStamp" ,fragmentInfo.timeStamp}
            };
            return uploadObsAddressRequestQuery;
        }
    }

}
