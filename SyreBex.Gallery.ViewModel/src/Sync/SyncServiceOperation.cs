/*
 * Wraps the cloud photo sync requests made through PCInterfaceFactory: paged reads of albums and
 * changed files, a version check, a server lock that is taken, kept alive and released by its
 * token, and batched uploads of album and file changes sent with a Lock-Token header. GetLock is
 * meant to come first in a sync pass, since its response carries the token and replaces the album
 * and file batch limits that GetAlbumLimit and GetFileLimit report. Failed requests are written to
 * the sync log, and most of them also to BiLogManager. The upload methods share one per-instance
 * error counter dictionary, and a run of rejected responses for one operation stamps a limiting
 * time into the settings file and ShareData.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Service;
using SyreBex.Service.Sync;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Threading;


namespace SyreBex.Gallery.ViewModel.Sync
{
    /// <summary>
    /// All mutable state is per instance: the two batch limits that GetLock overwrites and the
    /// error counter that the upload methods update, so a new instance starts again from the
    /// defaults below.
    /// </summary>
    public class SyncServiceOperation : ISyncServiceOperation
    {
        #region 指标变量
        /// <summary>
        /// Album batch size returned by GetAlbumLimit; stays 10 until a successful GetLock copies
        /// the server's albumLimit over it.
        /// </summary>
        int _albumLimit = 10;

        /// <summary>
        /// File batch size returned by GetFileLimit; stays 50 until a successful GetLock copies the
        /// server's fileLimit over it.
        /// </summary>
        int _fileLimit = 50;

        /// <summary>
        /// Page size sent as limit in the single QueryChange request that each
        /// GetCloudIncrementFiles call makes.
        /// </summary>
        int _queryMax = 500;

        /// <summary>
        /// Page size sent as limit in every QueryAlbum request of GetCloudAlbums, so 230 albums
        /// would need at least three pages.
        /// </summary>
        int _queryAlbumMax = 100;

        /// <summary>
        /// Total number of lock requests GetLock makes, the first one included; because every
        /// failed attempt, the last one too, is followed by a wait of up to 10 seconds, three
        /// unanswered attempts can hold the caller for about 30 seconds.
        /// </summary>
        int _getLockRetry = 3;
        #endregion
        #region 错误记录
        /// <summary>
        /// Counts failures per upload operation under the keys CreateAlbumError, DeleteAlbumError,
        /// DeleteFileError, ModifyAlbumError and ModifyFileError. A success removes the key, so
        /// only failures in a row add up; for example, with LimitingErrorCount 3, fail, fail,
        /// success leaves no entry, while three failures in a row write the limiting time and also
        /// remove the entry.
        /// </summary>
        Dictionary<string, int> _updataError = new Dictionary<string, int>();
        #endregion

        /// <summary>
        /// 是否处于限制时间
        /// </summary>
        /// <returns></returns>
        public bool IsLimiting()
        {
            // Reads only ShareData.LimitedTime, not the ErrorLimitingTime set below; for example,
            // with LimitedTime at 12:00:00, LimitingSleepTime 300 and the clock at 12:04:00, 240
            // is less than 300 and the method returns true until 12:05:00.
            return (DateTime.Now - ShareData.LimitedTime).TotalSeconds < ShareData.LimitingSleepTime;
        }

        /// <summary>
        /// 获取相册上限
        /// </summary>
        /// <returns></returns>
        public int GetAlbumLimit()
        {
            return _albumLimit;
        }

        /// <summary>
        /// 获取云端相册
        /// </summary>
        /// <returns></returns>
        public List<AlbumInfo> GetCloudAlbums()
        {
            // Pages through all albums; a null response marks the first pass, so the first request
            // goes out with no cursor.
            List<AlbumInfo> albums = new List<AlbumInfo>();
            QueryAlbumResponse response = null;
            do
            {
                // Each later request carries the cursor from the page before, which is how the
                // server continues the listing.
                string tempCursor = null;
                if (response != null)
                {
                    tempCursor = response.cursor;
                }
                // The three album type strings are passed through as they are; the page size is
                // _queryAlbumMax.
                response = PCInterfaceFactory.Instance.HttpRequest<QueryAlbumResponse>(CloudPhotoInterfaceType.QueryAlbum, new QueryAlbum() { limit = _queryAlbumMax, albumType = new string[] { "0", "3", "4" }, cursor = tempCursor });
                if (response != null && response.code == 0 && response.albumList != null)
                {
                    // Pages are appended in the order received, so the result keeps the server's
                    // order across pages.
                    albums.AddRange(response.albumList);
                }
                else
                {
                    string msg = "Get Cloud Albums Failed : ";
                    if (response == null)
                    {
                        msg = msg + "Response is null";
                    }
                    else
                    {
                        msg = msg + response.info;
                    }
                    LogHelper.WriteSyncLog(msg);
                    BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                    // Any failed page discards the albums already gathered and returns null, so
                    // callers see all albums or nothing, never a partial list.
                    return null;
                }
            } while (!string.IsNullOrEmpty(response.cursor));
            LogHelper.WriteSyncLog("Get Cloud Albums Success");
            return albums;
        }

        /// <summary>
        /// 获取增量文件
        /// </summary>
        /// <param name="lastVersion"></param>
        /// <param name="albums"></param>
        /// <param name="cursor"></param>
        /// <param name="changeFiles"></param>
        /// <returns></returns>
        public bool GetCloudIncrementFiles(long lastVersion, string[] albums, ref string cursor, ref List<FileInfo> changeFiles)
        {
            // Makes exactly one request per call; the caller drives paging by passing the updated
            // cursor back in until it has what it needs. The lastVersion and album filter are
            // forwarded unchanged.
            QueryChangeResponse response = PCInterfaceFactory.Instance.HttpRequest<QueryChangeResponse>(CloudPhotoInterfaceType.QueryChange, new QueryChange() { limit = _queryMax, latestVersion = lastVersion, cursor = cursor, albumIds = albums }, "Get");
            if (response != null && response.code == 0 && response.fileList != null)
            {
                // On success the caller's list is replaced by the server's list, not appended to,
                // so callers that page must collect each page before the next call.
                changeFiles = response.fileList;
                // Advances the caller's cursor to the server's next cursor, which may be null or
                // empty on the last page.
                cursor = response.cursor;
            }
            else
            {
                // On failure changeFiles is left as the caller passed it and false is returned.
                string msg = string.Empty;
                // The log prefix depends only on whether an album filter was passed.
                if (albums != null)
                {
                    msg = "Get Recy IncrementFiles Failed : ";
                }
                else
                {
                    msg = "Get IncrementFiles Failed : ";
                }
                if (response == null)
                {
                    msg = msg + "Response is null";
                }
                else if (response.code == 37)
                {
                    msg = msg + response.info;
                    // For code 37 the cursor is cleared, so the caller's next call starts again
                    // without a cursor; every other failure keeps the cursor, so the same page can
                    // be asked for again.
                    cursor = null;
                }
                else
                {
                    msg = msg + response.info;
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取云端版本
        /// </summary>
        /// <returns></returns>
        public QueryVersionResponse GetCloudVersion()
        {
            // The version request goes through LockOperation rather than PCInterfaceFactory
            // directly.
            QueryVersionResponse response = LockOperation.GetVersion(true);
            if (response == null || response.code != 0)
            {
                string msg = "Get CloudVersion Failed : ";
                if (response == null)
                {
                    msg = msg + "Reponse is null";
                }
                else if (response.code != 0)
                {
                    msg = msg + response.info;
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                // Returns the response unchanged on failure, so callers get null when nothing came
                // back and a non-null response with a nonzero code when the server answered with
                // an error.
                return response;
            }
            // A synctokenExpired flag turns an otherwise good response into null, so a null result
            // can mean either no response or an expired token.
            if (response.synctokenExpired)
            {
                string msg = "Get CloudVersion Failed : SynctokenExpired Is True";
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                return null;
            }
            LogHelper.WriteSyncLog("Get CloudVersion Success");
            return response;
        }

        /// <summary>
        /// 获取单次操作上限
        /// </summary>
        /// <returns></returns>
        public int GetFileLimit()
        {
            return _fileLimit;
        }

        /// <summary>
        /// 获取操作锁
        /// </summary>
        /// <returns></returns>
        public GetLockResponse GetLock(ref bool exit)
        {
            // Counts attempts made; it goes up after each attempt, whether or not that attempt
            // failed.
            int i = 0;
            GetLockResponse response = null;
            do
            {
                // Each attempt is a fresh request with an empty GetLock body.
                response = PCInterfaceFactory.Instance.HttpRequest<GetLockResponse>(CloudPhotoInterfaceType.GetLock, new GetLock());
                if (response == null || response.code != 0)
                {
                    string msg = "GetLock Failed : ";
                    if (response == null)
                    {
                        msg = msg + "Response is null";
                    }
                    else
                    {
                        msg = msg + response.info;
                    }
                    // Failed attempts go only to the sync log here; BiLogManager is not called on
                    // any GetLock path.
                    LogHelper.WriteSyncLog(msg);
                    DateTime tempTime = DateTime.Now;
                    // Waits up to 10 seconds before the next attempt, checking exit between short
                    // sleeps, so a caller that sets its exit variable cuts the wait short.
                    while ((DateTime.Now - tempTime).TotalSeconds < 10 && !exit)
                    {
                        Thread.Sleep(1);
                    }
                }

                i++;
                // Success leaves the loop at once; otherwise the loop continues while exit is
                // false and fewer than _getLockRetry attempts have been made.
                if (response != null && response.code == 0)
                {
                    break;
                }
            } while (!exit && i < _getLockRetry);

            // Only the last response decides the result, so exiting early after a failure returns
            // null.
            if (response == null || response.code != 0)
            {
                return null;
            }
            LogHelper.WriteSyncLog("Get Lock Success");
            // The server's limits replace the current values only on success, and GetFileLimit and
            // GetAlbumLimit return them from then on.
            _fileLimit = response.fileLimit;
            _albumLimit = response.albumLimit;
            return response;
        }

        /// <summary>
        /// 更新操作锁时间
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public KeepLockResponse KeepLock(string token)
        {
            Dictionary<string, string> postHeaders = new Dictionary<string, string>();
            // The lock token goes in the Lock-Token header, not the request body, which is an
            // empty KeepLock object.
            postHeaders.Add("Lock-Token", token);
            KeepLockResponse response = PCInterfaceFactory.Instance.HttpRequest<KeepLockResponse>(CloudPhotoInterfaceType.KeepLock, new KeepLock(), "POST", null, postHeaders);
            // Any nonzero code counts as failure here, unlike ReleaseLock.
            if (response == null || response.code != 0)
            {
                string msg = "KeepLock Failed : ";
                if (response == null)
                {
                    msg = msg + "Response is null";
                }
                else
                {
                    msg = msg + response.info;
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                return null;
            }
            LogHelper.WriteSyncLog("KeepLock Success");
            return response;
        }

        /// <summary>
        /// 释放操作锁
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public ReleaseLockResponse ReleaseLock(string token)
        {
            Dictionary<string, string> postHeaders = new Dictionary<string, string>();
            // Sends the token in the same Lock-Token header that KeepLock and the upload calls
            // use.
            postHeaders.Add("Lock-Token", token);
            ReleaseLockResponse response = PCInterfaceFactory.Instance.HttpRequest<ReleaseLockResponse>(CloudPhotoInterfaceType.ReleaseLock, new ReleaseLock(), "POST", null, postHeaders);
            // Code 34 is accepted as well as 0, so the method returns the response rather than
            // null for either code.
            if (response == null || (response.code != 0 && response.code != 34))
            {
                string msg = "ReleaseLock Failed : ";
                if (response == null)
                {
                    msg = msg + "Response is null";
                }
                else
                {
                    msg = msg + response.info;
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                return null;
            }
            LogHelper.WriteSyncLog("ReleaseLock Lock Success");
            return response;
        }

        /// <summary>
        /// 同步创建相册
        /// </summary>
        /// <param name="createdAlbums"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public UploadAlbumsResponse UploadCreateAlbum(List<AlbumInfo> createdAlbums, string token)
        {
            // Sends the new albums together with the gallery version taken from
            // ShareData.UserPropertiesShow, under the caller's lock token.
            UploadAlbumsResponse response = PCInterfaceFactory.Instance.HttpRequest<UploadAlbumsResponse>(CloudPhotoInterfaceType.AlbumChange, new UploadCreatedAlbums() { albumList = createdAlbums , galleryVer= ShareData.UserPropertiesShow.Version}, "POST", null, new Dictionary<string, string>() { { "Lock-Token", token } });
            // Codes 0 and 31 are taken as accepted; every other code, and a null response, goes
            // down the failure path.
            if (response == null || (response.code != 0 && response.code != 31))
            {
                // Only a response that came back with an error code counts toward the limit; a
                // null response is logged but not counted.
                if (response != null)
                {
                    if (!_updataError.ContainsKey("CreateAlbumError"))
                    {
                        _updataError.Add("CreateAlbumError", 1);
                    }
                    else
                    {
                        _updataError["CreateAlbumError"]++;
                    }
                    // When the count for this operation reaches LimitingErrorCount, the current
                    // time is saved as ErrorLimitingTime both in the settings file and in
                    // ShareData, and the counter restarts from nothing.
                    if (_updataError["CreateAlbumError"] >= ShareData.PcclientProperties.LimitingErrorCount)
                    {
                        DateTime newDateTime = DateTime.Now;
                        IniFileHelper setting = new IniFileHelper(FileHelper.SettingPath);
                        // The time is written as yyyy-MM-dd HH:mm:ss under section Setting, key
                        // ErrorLimitingTime.
                        setting.IniWriteValue("Setting", "ErrorLimitingTime", newDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        ShareData.ErrorLimitingTime = newDateTime;
                        _updataError.Remove("CreateAlbumError");
                    }
                }
                string msg = "UploadCreateAlbum Failed : ";
                if (response == null)
                {
                    msg = msg + "Response is null";
                }
                else if (response.code == 2)
                {
                    msg = msg + "Params is error";
                }
                else if (response.code == 401)
                {
                    msg = msg + "Authentication Failed";
                }
                else if (response.code == 508)
                {
                    msg = msg + "Service is error";
                }
                else if (response.code == 1)
                {
                    // For code 1 each failed album id and message is added to the log text, and
                    // the response itself is returned, not null, so callers can read its failList.
                    foreach (AlbumFailRet failAlbum in response.failList)
                    {
                        msg = msg + failAlbum.albumId + " : " + failAlbum.errMsg + ";";
                    }
                    LogHelper.WriteSyncLog(msg);
                    BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                    return response;
                }
                else
                {
                    msg = msg + response.info;
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                // All other failures return null after logging.
                return null;
            }
            // Code 31 logs the failed albums from failList but still returns the response and
            // clears the error counter like a full success.
            if (response.code == 31)
            {
                string msg = "UploadCreateAlbum Part Failed : ";
                foreach (AlbumFailRet failAlbum in response.failList)
                {
                    msg = msg + failAlbum.albumId + " : " + failAlbum.errMsg + ";";
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
            }
            // Any accepted response clears this operation's counter, so only failures in a row
            // reach the threshold.
            if (_updataError.ContainsKey("CreateAlbumError"))
            {
                _updataError.Remove("CreateAlbumError");
            }
            return response;
        }

        /// <summary>
        /// 同步删除相册
        /// </summary>
        /// <param name="deletedAlbums"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public UploadAlbumsResponse UploadDeleteAlbum(string[] deletedAlbums, string token)
        {
            // Sends only the album ids; the Lock-Token header value here is read from
            // ShareData.LockToken.
            UploadAlbumsResponse response = PCInterfaceFactory.Instance.HttpRequest<UploadAlbumsResponse>(CloudPhotoInterfaceType.AlbumChange, new DeleteAlbum() { albumIds = deletedAlbums }, "POST", null, new Dictionary<string, string>() { { "Lock-Token", ShareData.LockToken } });
            // Follows the same accept, count and log rules as UploadCreateAlbum, under the key
            // DeleteAlbumError.
            if (response == null || (response.code != 0 && response.code != 31))
            {
                if (response != null)
                {
                    if (!_updataError.ContainsKey("DeleteAlbumError"))
                    {
                        _updataError.Add("DeleteAlbumError", 1);
                    }
                    else
                    {
                        _updataError["DeleteAlbumError"]++;
                    }
                    if (_updataError["DeleteAlbumError"] >= ShareData.PcclientProperties.LimitingErrorCount)
                    {
                        DateTime newDateTime = DateTime.Now;
                        IniFileHelper setting = new IniFileHelper(FileHelper.SettingPath);
                        setting.IniWriteValue("Setting", "ErrorLimitingTime", newDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        ShareData.ErrorLimitingTime = newDateTime;
                        _updataError.Remove("DeleteAlbumError");
                    }
                }
                string msg = "UploadDeleteAlbum Failed : ";
                if (response == null)
                {
                    msg = msg + "Response is null";
                }
                else if (response.code == 2)
                {
                    msg = msg + "Params is error";
                }
                else if (response.code == 401)
                {
                    msg = msg + "Authentication Failed";
                }
                else if (response.code == 508)
                {
                    msg = msg + "Service is error";
                }
                else if (response.code == 1)
                {
                    // Code 1 returns the response with its failList after logging each album id
                    // and message.
                    foreach (AlbumFailRet failAlbum in response.failList)
                    {
                        msg = msg + failAlbum.albumId + " : " + failAlbum.errMsg + ";";
                    }
                    LogHelper.WriteSyncLog(msg);
                    BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                    return response;
                }
                else
                {
                    msg = msg + response.info;
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                return null;
            }
            // Code 31 is logged with its failed albums but treated as accepted.
            if (response.code == 31)
            {
                string msg = "UploadDeleteAlbum Part Failed : ";
                foreach (AlbumFailRet failAlbum in response.failList)
                {
                    msg = msg + failAlbum.albumId + " : " + failAlbum.errMsg + ";";
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
            }
            if (_updataError.ContainsKey("DeleteAlbumError"))
            {
                _updataError.Remove("DeleteAlbumError");
            }
            return response;
        }

        /// <summary>
        /// 同步删除文件
        /// </summary>
        /// <param name="deleteFiles"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public OldUploadFilesResponse UploadDeleteFile(List<DeleteFile> deleteFiles, string token)
        {
            // Sends the files to delete under the caller's lock token; failures are listed by
            // uniqueId rather than albumId.
            OldUploadFilesResponse response = PCInterfaceFactory.Instance.HttpRequest<OldUploadFilesResponse>(CloudPhotoInterfaceType.FileDelete, new DeleteFiles() { deleteFileList = deleteFiles }, "POST", null, new Dictionary<string, string>() { { "Lock-Token", token } });
            // Codes 0 and 31 are accepted; other codes count toward DeleteFileError as in the
            // album methods.
            if (response == null || (response.code != 0 && response.code != 31))
            {
                if (response != null)
                {
                    if (!_updataError.ContainsKey("DeleteFileError"))
                    {
                        _updataError.Add("DeleteFileError", 1);
                    }
                    else
                    {
                        _updataError["DeleteFileError"]++;
                    }
                    if (_updataError["DeleteFileError"] >= ShareData.PcclientProperties.LimitingErrorCount)
                    {
                        DateTime newDateTime = DateTime.Now;
                        IniFileHelper setting = new IniFileHelper(FileHelper.SettingPath);
                        setting.IniWriteValue("Setting", "ErrorLimitingTime", newDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        ShareData.ErrorLimitingTime = newDateTime;
                        _updataError.Remove("DeleteFileError");
                    }
                }
                string msg = "UploadDeleteFile Failed : ";
                if (response == null)
                {
                    msg = msg + "Response is null";
                }
                else if (response.code == 2)
                {
                    msg = msg + "Params is error";
                }
                else if (response.code == 401)
                {
                    msg = msg + "Authentication Failed";
                }
                else if (response.code == 508)
                {
                    msg = msg + "Service is error";
                }
                else if (response.code == 804)
                {
                    msg = msg + "Service is Selecting";
                }
                else if (response.code == 1)
                {
                    // Code 1 returns the response after logging each failed file's uniqueId and
                    // message.
                    foreach (FailRet failFile in response.failList)
                    {
                        msg = msg + failFile.uniqueId + " : " + failFile.errMsg + ";";
                    }
                    LogHelper.WriteSyncLog(msg);
                    BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                    return response;
                }
                else
                {
                    msg = msg + response.info;
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                return null;
            }
            // Code 31 logs the failed files and still counts as accepted.
            if (response.code == 31)
            {
                string msg = "UploadDeleteFile Part Failed : ";
                foreach (FailRet failFile in response.failList)
                {
                    msg = msg + failFile.uniqueId + " : " + failFile.errMsg + ";";
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
            }
            // Clears the DeleteFileError counter after any accepted response.
            if (_updataError.ContainsKey("DeleteFileError"))
            {
                _updataError.Remove("DeleteFileError");
            }
            return response;
        }

        /// <summary>
        /// 同步编辑相册
        /// </summary>
        /// <param name="modifydAlbums"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public UploadAlbumsResponse UploadModifyAlbum(List<AlbumInfo> modifydAlbums, string token)
        {
            // Sends the edited albums with the gallery version from ShareData.UserPropertiesShow
            // under the caller's lock token.
            UploadAlbumsResponse response = PCInterfaceFactory.Instance.HttpRequest<UploadAlbumsResponse>(CloudPhotoInterfaceType.AlbumChange, new ModifyAlbum() { albumList = modifydAlbums ,galleryVer= ShareData.UserPropertiesShow.Version}, "POST", null, new Dictionary<string, string>() { { "Lock-Token", token } });
            // Same accepted codes, counting and logging as the other album calls, under the key
            // ModifyAlbumError.
            if (response == null || (response.code != 0 && response.code != 31))
            {
                if (response != null)
                {
                    if (!_updataError.ContainsKey("ModifyAlbumError"))
                    {
                        _updataError.Add("ModifyAlbumError", 1);
                    }
                    else
                    {
                        _updataError["ModifyAlbumError"]++;
                    }
                    if (_updataError["ModifyAlbumError"] >= ShareData.PcclientProperties.LimitingErrorCount)
                    {
                        DateTime newDateTime = DateTime.Now;
                        IniFileHelper setting = new IniFileHelper(FileHelper.SettingPath);
                        setting.IniWriteValue("Setting", "ErrorLimitingTime", newDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        ShareData.ErrorLimitingTime = newDateTime;
                        _updataError.Remove("ModifyAlbumError");
                    }
                }
                string msg = "UploadModifyAlbum Failed : ";
                if (response == null)
                {
                    msg = msg + "Response is null";
                }
                else if (response.code == 2)
                {
                    msg = msg + "Params is error";
                }
                else if (response.code == 401)
                {
                    msg = msg + "Authentication Failed";
                }
                else if (response.code == 508)
                {
                    msg = msg + "Service is error";
                }
                else if (response.code == 1)
                {
                    // Code 1 returns the response after logging each failed album.
                    foreach (AlbumFailRet failAlbum in response.failList)
                    {
                        msg = msg + failAlbum.albumId + " : " + failAlbum.errMsg + ";";
                    }
                    LogHelper.WriteSyncLog(msg);
                    BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                    return response;
                }
                else
                {
                    msg = msg + response.info;
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                return null;
            }
            // Code 31 logs the failed albums and then clears the counter like a success.
            if (response.code == 31)
            {
                string msg = "UploadModifyAlbum Part Failed : ";
                foreach (AlbumFailRet failAlbum in response.failList)
                {
                    msg = msg + failAlbum.albumId + " : " + failAlbum.errMsg + ";";
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
            }
            if (_updataError.ContainsKey("ModifyAlbumError"))
            {
                _updataError.Remove("ModifyAlbumError");
            }
            return response;
        }

        /// <summary>
        /// 同步编辑文件
        /// </summary>
        /// <param name="changedFiles"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public UpdataFilesResponse UploadModifyFile(List<FileInfo> changedFiles, string token)
        {
            // Sends the changed file records with the gallery version under the caller's lock
            // token.
            UpdataFilesResponse response = PCInterfaceFactory.Instance.HttpRequest<UpdataFilesResponse>(CloudPhotoInterfaceType.FileChange, new UpdataFiles() { fileInfoList = changedFiles ,galleryVer= ShareData.UserPropertiesShow.Version }, "POST", null, new Dictionary<string, string>() { { "Lock-Token", token } });
            // Code 37 is kept out of this branch and handled further down, so this branch covers
            // null and every code other than 0, 31 and 37.
            if (response == null || (response.code != 0 && response.code != 31 && response.code != 37))
            {
                if (response != null)
                {
                    if (!_updataError.ContainsKey("ModifyFileError"))
                    {
                        _updataError.Add("ModifyFileError", 1);
                    }
                    else
                    {
                        _updataError["ModifyFileError"]++;
                    }
                    if (_updataError["ModifyFileError"] >= ShareData.PcclientProperties.LimitingErrorCount)
                    {
                        DateTime newDateTime = DateTime.Now;
                        IniFileHelper setting = new IniFileHelper(FileHelper.SettingPath);
                        setting.IniWriteValue("Setting", "ErrorLimitingTime", newDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        ShareData.ErrorLimitingTime = newDateTime;
                        _updataError.Remove("ModifyFileError");
                    }
                }
                string msg = "UploadModifyFile Failed : ";
                if (response == null)
                {
                    msg = msg + "Response is null";
                }
                else if (response.code == 2)
                {
                    msg = msg + "Params is error";
                }
                else if (response.code == 401)
                {
                    msg = msg + "Authentication Failed";
                }
                else if (response.code == 508)
                {
                    msg = msg + "Service is error";
                }
                else if (response.code == 804)
                {
                    msg = msg + "Service is Selecting";
                }
                else if (response.code == 1)
                {
                    // Code 1 returns the response after logging each failed file's uniqueId and
                    // message.
                    foreach (FailRet failFile in response.failList)
                    {
                        msg = msg + failFile.uniqueId + " : " + failFile.errMsg + ";";
                    }
                    LogHelper.WriteSyncLog(msg);
                    BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                    return response;
                }
                else
                {
                    msg = msg + response.info;
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
                return null;
            }
            // Code 31 logs the failed files and falls through to clear the counter.
            if (response.code == 31)
            {
                string msg = "UploadModifyFile Part Failed : ";
                foreach (FailRet failFile in response.failList)
                {
                    msg = msg + failFile.uniqueId + " : " + failFile.errMsg + ";";
                }
                LogHelper.WriteSyncLog(msg);
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, msg);
            }
            // Code 37 adds to the same ModifyFileError counter as other failures and can trigger
            // the same limiting time, but it returns null and logs a fixed message instead of the
            // server's info.
            if (response.code == 37)
            {
                if (!_updataError.ContainsKey("ModifyFileError"))
                {
                    _updataError.Add("ModifyFileError", 1);
                }
                else
                {
                    _updataError["ModifyFileError"]++;
                }
                if (_updataError["ModifyFileError"] >= ShareData.PcclientProperties.LimitingErrorCount)
                {
                    DateTime newDateTime = DateTime.Now;
                    IniFileHelper setting = new IniFileHelper(FileHelper.SettingPath);
                    setting.IniWriteValue("Setting", "ErrorLimitingTime", newDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    ShareData.ErrorLimitingTime = newDateTime;
                    _updataError.Remove("ModifyFileError");
                }
                LogHelper.WriteSyncLog("UploadModifyFile Part Failed : Lock Error");
                BiLogManager.Instance.OperateLog(UpLogType.Photo_SyncFailed, "UploadModifyFile Part Failed: Lock Error");
                return null;
            }
            // Only codes 0 and 31 reach this point, so the counter is cleared just for accepted
            // responses.
            if (_updataError.ContainsKey("ModifyFileError"))
            {
                _updataError.Remove("ModifyFileError");
            }
            return response;
        }
    }
}
