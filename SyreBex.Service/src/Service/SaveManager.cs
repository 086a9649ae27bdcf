/*
 * Opens the signed-in user's encrypted SQLite database and creates the table accessor objects that
 * the rest of the service reaches through SaveManager.Instance. The first Instance access builds
 * the accessors and makes a per-user folder named by the MD5 of the user id, marking a first login
 * when the folder did not exist. It then initialises SQLiteDBHelper for a .dat file in that
 * folder, using the shared database password. The shared user id, client properties and password
 * must therefore be set before that first access. DeltetDbFile removes the whole per-user folder,
 * so a later initialisation for that user counts as a first login again.
 */
using SyreBex.Global;
using SyreBex.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using SyreBex.Common.Enum;
using System.IO;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 本地数据保存工具类（单例模式）：
    /// 负责初始化当前用户的本地sqlite数据库及各数据表操作对象
    /// </summary>
    public class SaveManager
    {
        #region singleton
        private static SaveManager _saveManager = null;
        public AlbumLocalVersionTrans AlbumLocalVersionTrans;
        public AlbumTrans AlbumTrans;
        public DownloadTaskTrans DownloadTaskTrans;
        public GalleryFileTrans GalleryFileTrans;
        public TransferCompleteCloudTaskTrans TransferCompleteCloudTaskTrans;
        public UploadTaskTrans UploadTaskTrans;
        public UserLogTrans UserLogTrans;
        public UserPropertiesTrans UserPropertiesTrans;
        /// <summary>
        /// While set, the constructor returns at once and every accessor field stays null.
        /// </summary>
        private static bool isDestoryed = false;
        private static bool initSuccess = false;
        private static readonly object instanceLock = new object();
        private SaveManager()
        {
            if (isDestoryed)
            {
                // SaveManager is destroyed, can not reinit.
                return;
            }
            LogHelper.WriteBeginTraceLog(ModuleType.SERVICE, UpLogType.CLOUD_DBSAVAMANAGER_INIT, GetType().Name,
                "Init");
            // Without a user id the constructor returns before creating any accessor. Instance
            // still caches the object, so later callers get it with null accessor fields.
            if (ShareData.UserInfo.UserId == null)
            {
                return;
            }
            AlbumLocalVersionTrans = new AlbumLocalVersionTrans();
            AlbumTrans = new AlbumTrans();

            DownloadTaskTrans = new DownloadTaskTrans();
            GalleryFileTrans = new GalleryFileTrans();
            TransferCompleteCloudTaskTrans = new TransferCompleteCloudTaskTrans();
            UploadTaskTrans = new UploadTaskTrans();
            UserLogTrans = new UserLogTrans();
            UserPropertiesTrans = new UserPropertiesTrans();
            // The folder name is the MD5 of the user id, so each user gets a separate folder under
            // the roaming path and the same user always maps to the same folder.
            var rootPath = FileHelper.UserRoamingPath + EncryptHelper.MD5Encrypt(ShareData.UserInfo.UserId);
            // 如果不存在该文件夹代表第一次登陆
            if (!Directory.Exists(rootPath)) {
                ShareData.IsFirstLogin = true;
            }
            // CreateDirectory does nothing when the folder already exists, so the same call serves
            // both new and returning users.
            Directory.CreateDirectory(rootPath);
            LogHelper.WriteTraceLog(ModuleType.SERVICE, UpLogType.CLOUD_DBSAVAMANAGER_INIT, GetType().Name,
                "Create SqliteDBFile");
            // The file name is the MD5 of the user id followed by "Gallery", plus .dat.
            var filePath = rootPath + Path.DirectorySeparatorChar + EncryptHelper.MD5Encrypt(ShareData.UserInfo.UserId + "Gallery") +
                           ".dat";
            // Both the client properties and a non-empty password are required. Otherwise the
            // exception leaves the constructor, Instance does not store the object, and the next
            // Instance read tries again.
            if (ShareData.PcclientProperties != null &&
                !string.IsNullOrEmpty(ShareData.Sqlite3DBPwd))
            {
                // Pooling reuses connections, FailIfMissing=false creates the file on first use,
                // Password opens it encrypted, and WAL journal mode lets readers run alongside a
                // writer.
                SQLiteDBHelper.Instance.InitialSQLite(
                    $"Data Source={filePath};Pooling=true;FailIfMissing=false;Password={ShareData.Sqlite3DBPwd};Journal Mode=WAL");
                ShareData.IsSqliteInitSuccess = true;
                LogHelper.WriteTraceLog(ModuleType.SERVICE, UpLogType.CLOUD_DBSAVAMANAGER_INIT, GetType().Name,
                    "Init SqliteDBFile");
            }
            else
            {
                throw new Exception("dbfile initialize failed");
            }
            LogHelper.WriteEndTraceLog(ModuleType.SERVICE, UpLogType.CLOUD_DBSAVAMANAGER_INIT, GetType().Name,
                "Init");
        }

        private void Tracer(string obj)
        {
            LogHelper.WriteDebugLog(obj);
        }

        /// <summary>
        /// Double-checked locking around construction. See the constructor for the cases in which
        /// the returned instance has null accessors.
        /// </summary>
        public static SaveManager Instance
        {
            get
            {
                if (_saveManager == null)
                {
                    lock (instanceLock)
                    {
                        if (_saveManager == null)
                        {
                            _saveManager = new SaveManager();
                        }
                    }
                }
                return _saveManager;
            }
        }

        public async Task Destory()
        {

        }
        #endregion

        #region static method

        /// <summary>
        /// 删除本地sqlite数据库文件
        /// </summary>
        public static void DeltetDbFile()
        {
            #region del db file
            // With no user id there is no folder name to compute, so nothing is deleted.
            if (ShareData.UserInfo.UserId == null)
            {
                return;
            }
            var rootPath = FileHelper.UserRoamingPath + EncryptHelper.MD5Encrypt(ShareData.UserInfo.UserId);
            LogHelper.WriteBeginTraceLog(ModuleType.SERVICE, UpLogType.CLOUD_DBSAVAMANAGER_INIT, "SaveManager",
                "DeltetDbFile");
            if (!string.IsNullOrEmpty(rootPath) && Directory.Exists(rootPath))
            {
                try
                {
                    // The recursive delete removes the database file along with anything else in
                    // the user folder. A failure is logged and reported but not rethrown.
                    Directory.Delete(rootPath, true);
                    LogHelper.WriteTraceLog("Delete Sqlite Databasefile Successed");
                    BiLogManager.Instance.OperateLog(UpLogType.CLOUD_DBSAVAMANAGER_INIT, new Dictionary<string, object>()
                    {
                        {"SaveManager","Delete Sqlite Databasefile Successed" }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.WriteErrorLog("Delete Sqlite Databasefile Failed " + e.Message);
                    LogHelper.WriteTraceLog("[SaveManager][DeltetDbFile] Delete Old DbFile Fail");
                    BiLogManager.Instance.OperateLog(UpLogType.CLOUD_DBSAVAMANAGER_INIT, new Dictionary<string, object>()
                    {
                        {"SaveManager","Delete Sqlite Databasefile Failed" }
                    });
                }
            }
            #endregion

            LogHelper.WriteEndTraceLog(ModuleType.SERVICE, UpLogType.CLOUD_DBSAVAMANAGER_INIT, "SaveManager",
                "DeltetDbFile");
        }
        #endregion
    }
}
