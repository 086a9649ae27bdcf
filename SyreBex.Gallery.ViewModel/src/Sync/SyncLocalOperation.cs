/*
 * Connects the sync engine to the local gallery. It reads pending local album and file changes
 * from AppManager's gallery and album managers and from the AlbumLocalVersion table. It merges
 * cloud album and file change lists into the Album and GalleryFile SQLite tables, and it applies
 * upload results. CanSync gates a run on the version row existing with HasDownAll set. Pending
 * work is marked by the Album Operation and IsDelete fields and the GalleryFile GalleryState; the
 * getters filter on these, and the success and failure handlers clear or adjust them in the
 * database and, in several handlers, in the in-memory managers too.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using PushProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLiteTableTrans = SyreBex.Model.SQLiteTableTrans;
namespace SyreBex.Gallery.ViewModel.Sync
{
    /// <summary>
    /// Holds no state of its own that the methods use; each call reads current data through
    /// GetSource, GetAlbums or a fresh AlbumLocalVersion query, so results follow whatever the
    /// managers and tables hold at that moment.
    /// </summary>
    public class SyncLocalOperation : ISyncLocalOperation
    {
        public SQLiteTableTrans.AlbumLocalVersionTrans albumLocalVersionTrans;
        /// <summary>
        /// Returns true only when AlbumLocalVersion has at least one row and that first row's
        /// HasDownAll is nonzero. The version getters below index row 0 directly, so they depend on
        /// this check having passed.
        /// </summary>
        public bool CanSync()
        {
            // The query reads every row, but only the first one is consulted below.
            List<AlbumLocalVersion> localVersion = SQLiteDBHelper.Instance.ExecuteReaderList<AlbumLocalVersion>(
                "SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
            if (localVersion == null || localVersion.Count == 0)
            {
                LogHelper.WriteSyncLog("Local Version is null Can not Sync");
                return false;
            }

            // Any nonzero HasDownAll passes; only exactly 0 blocks the sync.
            if (localVersion[0].HasDownAll == 0)
            {
                LogHelper.WriteSyncLog("Total Quantity has not down complete can not sync");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps local GalleryFile entries to the cloud FileInfo shape. fileType is the enum's
        /// numeric value as text, so a SavedFileType whose value is 2 becomes "2". Recycled files
        /// report the recycle album id instead of their own AlbumId.
        /// </summary>
        List<FileInfo> GetContinous(List<GalleryFile> galleryFiles)
        {
            List<FileInfo> fileList = new List<FileInfo>();
            foreach (GalleryFile gf in galleryFiles)
            {
                FileInfo file = new FileInfo
                {
                    createTime = gf.CreateTime,
                    favorite = gf.IsFavorite,
                    fileId = gf.FileId,
                    fileName = gf.FileName,
                    fileType = ((int)gf.SavedFileType).ToString(),
                    size = gf.Size,
                    videoThumbId = gf.VideoThumbId,
                    uniqueId = gf.UniqueId,
                };
                if (gf.Expand != null)
                {
                    // Expand holds JSON text of a string-to-string map; Json.NET throws on
                    // malformed text, and the exception reaches the caller.
                    file.expand = JsonConvert.DeserializeObject<Dictionary<string, string>>(gf.Expand);
                }
                if (gf.IsRecycle)
                {
                    // Takes the first entry of GetRecycleAblumIds, which always holds a single id,
                    // so every recycled file maps to that album.
                    file.albumId = GetRecycleAblumIds()[0];
                }
                else
                {
                    file.albumId = gf.AlbumId;
                }

                fileList.Add(file);
            }

            return fileList;
        }

        /// <summary>
        /// Selects files in the Modfiy state and then adds members of their continuous groups that
        /// are not yet in the list by UniqueId. The for-loop re-reads Count on every pass, so
        /// appended members are visited as well and their own groups are expanded. Example: one
        /// modified cover with two group items, one already modified, gives 2 entries before
        /// expansion and 3 after.
        /// </summary>
        public List<GalleryFile> GetChangedFiles()
        {
            List<GalleryFile> galleryFiles = GetSource().Where(x => x.GalleryState == GalleryState.Modfiy).ToList();

            for (int i = 0; i < galleryFiles.Count(); i++)
            {
                GalleryFile gf = galleryFiles[i];
                if (gf != null && gf.ContinuousItemList != null && gf.ContinuousItemList.Count > 0)
                {
                    foreach (GalleryFile cItem in gf.ContinuousItemList)
                    {
                        // Deduplicates by UniqueId with a linear scan for each candidate, so cost
                        // grows with the square of the list size.
                        if (galleryFiles.Count(x => x.UniqueId == cItem.UniqueId) == 0)
                        {
                            galleryFiles.Add(cItem);
                        }
                    }
                }
            }
            LogHelper.WriteSyncLog("Get Local Modfiy Files Success Count " + galleryFiles.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "GetLocalModifyFiles", new Dictionary<string, object>
            {
                { "GetLocalModifyFiles",  "Get Local Modfiy Files Success Count " + galleryFiles.Count}
            });
            return galleryFiles;
        }

        /// <summary>
        /// Diffs the cloud album list against local albums and returns each album with an action
        /// code. Code 3 marks a local album missing from the cloud, code 1 marks a cloud album
        /// missing locally, and code 2 marks an album the cloud changed or a local pending album
        /// that was renamed to avoid a name clash. SetLocalAlbums consumes this map and treats 3 as
        /// a deletion and every other code as an upsert.
        /// </summary>
        public Dictionary<Album, int> GetCloudChangedAlbums(List<AlbumInfo> changedAlbums)
        {
            Dictionary<Album, int> result = new Dictionary<Album, int>();
            List<Album> cloudAlbums = new List<Album>();
            foreach (AlbumInfo cAlbum in changedAlbums)
            {

                // Maps the cloud album id to a local AlbumType: the two default ids give "0", the
                // recycle id gives "4", and every other id gives "3". The initial "3" is always
                // overwritten by the branches below.
                string albumType = "3";
                if ("default-album-1".Equals(cAlbum.albumId) || "default-album-2".Equals(cAlbum.albumId))
                {
                    albumType = "0";
                }
                else if ("default-album-3".Equals(cAlbum.albumId))
                {
                    albumType = "4";
                }
                else
                {
                    albumType = "3";
                }

                // Expand is re-serialized to JSON text so it can be compared as a string with the
                // local Expand at the modify check; any textual difference, such as key order,
                // counts as a change.
                cloudAlbums.Add(new Album()
                {

                    AlbumId = cAlbum.albumId,
                    AlbumName = cAlbum.albumName,
                    AlbumType = albumType,
                    CreateTime = cAlbum.createTime,
                    Lpath = cAlbum.lpath,
                    Expand = cAlbum.expand == null ? null : JsonConvert.SerializeObject(cAlbum.expand),
                });
            }
            // Skips rows with IsDelete 2, the value SetLocalAlbums, AddDeletedAlbums and
            // UploadAlbumsSuccess write for finished deletions. Such rows are therefore never
            // re-reported.
            List<Album> localAlbum = GetAlbums().FindAll(x => x.IsDelete != 2);

            //检查云端删除相册
            List<Album> deleteAlbums = localAlbum.Where(x => x.Operation != "0").ToList();
            // A local album counts as deleted in the cloud when its Operation is anything but "0"
            // (null included) and no cloud album has its id. Example: an untouched album absent
            // from the cloud is reported with code 3, while a locally created, not yet uploaded
            // album (Operation "0") is kept.
            List<Album> deleteInCloud = deleteAlbums.FindAll(x => cloudAlbums.FindIndex(y => y.AlbumId == x.AlbumId) == -1);
            LogHelper.WriteSyncLog("Cloud delete Albums Count " + deleteInCloud.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "GetCloudDeleteAlbums", new Dictionary<string, object>
            {
                { "GetCloudDeleteAlbums",  "Cloud delete Albums Count " + deleteInCloud.Count}
            });
            foreach (Album album in deleteInCloud)
            {
                // Dictionary.Add throws if the same key is added twice; each album object appears
                // in at most one of these loops.
                result.Add(album, 3);
            }
            // Drops the cloud-deleted albums so the add, modify and rename checks below do not see
            // them.
            localAlbum.RemoveAll(x => deleteInCloud.Exists(y => y.AlbumId == x.AlbumId));
            //检查云端增加相册
            List<Album> createOnCloud = cloudAlbums.FindAll(x => !localAlbum.Exists(y => y.AlbumId == x.AlbumId));
            // Cloud albums whose id matches no remaining local album are reported with code 1, to
            // be inserted locally.
            foreach (Album album in createOnCloud)
            {
                result.Add(album, 1);
            }
            LogHelper.WriteSyncLog("Cloud Add Albums Count " + createOnCloud.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "GetCloudAddAlbums", new Dictionary<string, object>
            {
                { "GetCloudAddAlbums",  "Cloud Add Albums Count " + createOnCloud.Count}
            });

            //检查云端修改相册
            List<Album> modifyInCloud = cloudAlbums.FindAll(x => localAlbum.Exists(y =>
                {
                    // A cloud album is a modification when a local album shares its id, either its
                    // name differs (only for types other than "0" and "4") or its Expand text
                    // differs, and the local album has no pending Operation. A pending local edit
                    // therefore wins: a cloud rename of "Trip" to "Trips" gives code 2 only if the
                    // local Operation is empty.
                    return y.AlbumId == x.AlbumId && (((x.AlbumName != y.AlbumName && x.AlbumType != "0" && x.AlbumType != "4") || x.Expand != y.Expand) && string.IsNullOrEmpty(y.Operation));
                }));

            foreach (Album album in modifyInCloud)
            {
                result.Add(album, 2);
            }
            LogHelper.WriteSyncLog("Cloud Modify Albums Count " + modifyInCloud.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "GetCloudModifyAlbums", new Dictionary<string, object>
            {
                { "GetCloudModifyAlbums",  "Cloud Modify Albums Count " + modifyInCloud.Count}
            });
            //处理相册重名问题
            localAlbum = localAlbum.Where(x => !string.IsNullOrEmpty(x.Operation) && x.IsDelete == 0).ToList();
            // localAlbum now holds only albums with a pending Operation and IsDelete 0. It is
            // checked against every other cloud album by name with numeric suffixes stripped, so
            // local "Trip(2)" clashes with cloud "Trip". These entries cannot collide with the
            // modify entries, which require an empty Operation.
            List<Album> sameNameInCloud = localAlbum.Where(x => cloudAlbums.Exists(y => x.AlbumId != y.AlbumId && (IsSameName(x.AlbumName, y.AlbumName) && x.IsDelete != 1))).ToList();
            LogHelper.WriteSyncLog("Same Name With Cloud " + sameNameInCloud.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "AlbumsSameNameWithCloud", new Dictionary<string, object>
            {
                { "AlbumsSameNameWithCloud",  "Same Name With Cloud " + sameNameInCloud.Count}
            });
            foreach (Album album in sameNameInCloud)
            {
                string name = album.AlbumName;
                // Bumps the suffix until no other cloud album has exactly this name. Example:
                // cloud holds "Trip" and "Trip(1)", and local "Trip" becomes "Trip(1)" and then
                // "Trip(2)".
                while (cloudAlbums.FindIndex(x => x.AlbumName == name && x.AlbumId != album.AlbumId) != -1)
                {
                    name = ChangeName(name);
                }
                album.AlbumName = name;
                // Adding the renamed album to cloudAlbums makes later albums in this loop avoid
                // the name just taken.
                cloudAlbums.Add(album);
                // The local object keeps its pending Operation, so after SetLocalAlbums writes the
                // new name it is still picked up for upload.
                result.Add(album, 2);
            }
            return result;
        }

        /// <summary>
        /// Names match when they are equal after a trailing "(number)" is removed from each. The
        /// comparison is ordinal and case-sensitive: "Trip(3)" matches "Trip(1)", but "Trip (1)"
        /// strips to "Trip " and does not match "Trip".
        /// </summary>
        private bool IsSameName(string a, string b)
        {
            string pName = RemoveSuffix(a);
            string cName = RemoveSuffix(b);
            bool isSameName = pName.Equals(cName);
            return isSameName;
        }



        /// <summary>
        /// Uses the last '(' and the last ')', and needs at least one character between them; a ')'
        /// before the '(' fails this check. Everything from '(' onward is dropped when the inside
        /// parses as an int: "Trip(-1)" and "Trip(2)x" both give "Trip", while "Trip(x)" and
        /// "Trip()" come back unchanged. A null name throws at LastIndexOf.
        /// </summary>
        private string RemoveSuffix(string name)
        {
            int left = name.LastIndexOf('(');
            int right = name.LastIndexOf(')');
            if (left != -1 && right != -1 && (right - left - 1) > 0)
            {
                string preName = name.Substring(0, left);
                string numString = name.Substring(left + 1, right - left - 1);
                int result = -1;
                if (int.TryParse(numString, out result))
                {
                    return preName;
                }

                return name;
            }
            else
            {
                return name;
            }
        }

        /// <summary>
        /// Produces the next numbered variant of a name, with the same bracket rules as
        /// RemoveSuffix. "Trip" gives "Trip(1)", "Trip(1)" gives "Trip(2)", and "Trip(x)" gives
        /// "Trip(x)(1)". Text after ')' is lost when the suffix is numeric: "a(1)b" gives "a(2)". A
        /// number too big for int fails TryParse and gets "(1)" appended.
        /// </summary>
        private string ChangeName(string name)
        {
            int left = name.LastIndexOf('(');
            int right = name.LastIndexOf(')');
            if (left != -1 && right != -1 && (right - left - 1) > 0)
            {
                string preName = name.Substring(0, left);
                string numString = name.Substring(left + 1, right - left - 1);
                int result = -1;
                if (int.TryParse(numString, out result))
                {
                    // In the default unchecked context, a suffix of int.MaxValue wraps to
                    // int.MinValue here.
                    name = preName + "(" + (result + 1) + ")";
                }
                else
                {
                    name = name + "(1)";
                }
            }
            else
            {
                name = name + "(1)";
            }
            return name;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal in the formatted
        /// SQL below; "O'Brien" becomes "O''Brien". A null value stays null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Local albums with Operation "0" form the set reported as created; GetCloudChangedAlbums
        /// keeps exactly these when they are absent from the cloud.
        /// </summary>
        public List<Album> GetCreatedAlbums()
        {
            List<Album> localAlbum = GetAlbums();
            List<Album> outPut = localAlbum.FindAll(x => x.Operation == "0");
            LogHelper.WriteSyncLog("Get Local Created Albums Success Count" + outPut.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "GetLocalCreatedAlbums", new Dictionary<string, object>
            {
                { "GetLocalCreatedAlbums",  "Get Local Created Albums Success Count " + outPut.Count}
            });
            return outPut;
        }

        /// <summary>
        /// Only IsDelete 1 counts as a pending local deletion; value 2 marks one already settled.
        /// </summary>
        public List<Album> GetDeleteAlbums()
        {
            List<Album> localAlbum = GetAlbums();
            List<Album> outPut = localAlbum.FindAll(x => x.IsDelete == 1);
            LogHelper.WriteSyncLog("Get Local Delete Albums Success Count" + outPut.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "GetLocalDeletedAlbums", new Dictionary<string, object>
            {
                { "GetLocalDeletedAlbums",  "Get Local Delete Albums Success Count" + outPut.Count}
            });
            return outPut;
        }

        /// <summary>
        /// Selects files marked IsDeleted that are still in the Sync state, then expands their
        /// continuous groups with the same loop and UniqueId deduplication as GetChangedFiles.
        /// Appended group members are added whatever their own state.
        /// </summary>
        public List<GalleryFile> GetDeleteFiles()
        {
            List<GalleryFile> galleryFiles = GetSource().Where(x => x.IsDeleted == true && x.GalleryState == GalleryState.Sync).ToList();
            for (int i = 0; i < galleryFiles.Count(); i++)
            {
                GalleryFile gf = galleryFiles[i];
                if (gf != null && gf.ContinuousItemList != null && gf.ContinuousItemList.Count > 0)
                {
                    foreach (GalleryFile cItem in gf.ContinuousItemList)
                    {
                        if (galleryFiles.Count(x => x.UniqueId == cItem.UniqueId) == 0)
                        {
                            galleryFiles.Add(cItem);
                        }
                    }
                }
            }
            LogHelper.WriteSyncLog("Get Local Delete Files Success Count" + galleryFiles.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "GetLocalDeletedFiles", new Dictionary<string, object>
            {
                { "GetLocalFilesAlbums",  "Get Local Delete Files Success Count" + galleryFiles.Count}
            });
            return galleryFiles;
        }

        public List<AlbumInfo> GetLocalAlbums()
        {
            return null;
        }

        /// <summary>
        /// Reads row 0 of AlbumLocalVersion, so the table must have a row; CanSync checks for this.
        /// The result is the AlbumListVersion rendered as text, or null when that first entry is
        /// null.
        /// </summary>
        public string GetLocalAlbumVersion()
        {
            string albumVersion = null;
            String querySql = "SELECT * FROM AlbumLocalVersion";
            AlbumLocalVersion model = SQLiteDBHelper.Instance.ExecuteReaderList<AlbumLocalVersion>(querySql, SaveManager.Instance.AlbumLocalVersionTrans)[0];
            if (model != null)
            {
                albumVersion = model.AlbumListVersion.ToString();
            }
            return albumVersion;
        }

        /// <summary>
        /// Same row-0 read as GetLocalAlbumVersion; -1 is returned only if that entry is null.
        /// </summary>
        public long GetLocalFileVersion()
        {
            long fileVersion = -1;
            String querySql = "SELECT * FROM AlbumLocalVersion";
            AlbumLocalVersion model = SQLiteDBHelper.Instance.ExecuteReaderList<AlbumLocalVersion>(querySql, SaveManager.Instance.AlbumLocalVersionTrans)[0];
            if (model != null)
            {
                fileVersion = model.LatestVersion;
            }
            return fileVersion;
        }

        public List<FileInfo> GetLocalGeneralFiles()
        {
            return null;
        }

        /// <summary>
        /// Local albums with Operation "1" are the ones reported as modified;
        /// UploadCreatedAlbumsFailed also sets this value for some failures.
        /// </summary>
        public List<Album> GetModifyAlbums()
        {
            List<Album> localAlbum = GetAlbums();
            List<Album> outPut = localAlbum.FindAll(x => x.Operation == "1");
            LogHelper.WriteSyncLog("Get Local Modfiy Albums Success Count" + outPut.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "GetLocalModfiyFiles", new Dictionary<string, object>
            {
                { "GetLocalModfiyFiles",  "Get Local Modfiy Albums Success Count" + outPut.Count}
            });
            return outPut;
        }

        

        /// <summary>
        /// Adds a new handler to the push service singleton on every call, so calling this twice
        /// makes each push invoke processingMethod twice. Only messages whose Cmd is "101" trigger
        /// an AlbumUpdated sync; all others are ignored.
        /// </summary>
        public void GetPush(Action<SyncType> processingMethod)
        {
            PushProxyService pushProxyService = PushProxyService.GetInstance();
            pushProxyService.PushMsgEvent += (o) =>
            {
                PushToClientParameter pushToClient = o as PushToClientParameter;
                if (pushToClient.Cmd.Equals("101"))
                {
                    processingMethod.Invoke(SyncType.AlbumUpdated);
                }
            };
        }

        /// <summary>
        /// Returns a new single-element array on each call; GetContinous reads only its first
        /// element.
        /// </summary>
        public string[] GetRecycleAblumIds()
        {
            string[] strings = new string[] { "default-album-3" };
            return strings;
        }

        public List<FileInfo> GetRecycleFiles()
        {
            return null;
        }

        /// <summary>
        /// True when any album has a pending delete or Operation, any file from GetSource is off
        /// the Sync state or deleted, or any file awaits upload. Example: 0 + 0 + 1 gives true.
        /// GetSource skips top-level files without FileId, and GetUploadFiles counts exactly those
        /// that also have a Guid.
        /// </summary>
        public bool IsNeedUpload()
        {
            int changedAlbumCount = GetAlbums().FindAll(x => x.IsDelete == 1 || !string.IsNullOrEmpty(x.Operation)).Count;
            int changedFileCount = GetSource().Where(x => x.GalleryState != GalleryState.Sync || x.IsDeleted).Count();
            int hasUploadCount = GetUploadFiles().Count;
            if ((changedAlbumCount + changedFileCount + hasUploadCount) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hands the uploaded unique ids to the gallery manager's RemoveGalleryFile.
        /// </summary>
        public void OldUploadFilesSuccess(string[] successFiles)
        {
            AppManager.Instance.Gallery.RemoveGalleryFile(successFiles.ToList());
        }

        /// <summary>
        /// Writes the action map from GetCloudChangedAlbums into the Album table. Code 3 entries
        /// are kept as rows with IsDelete 2 and no Operation, which later diffs skip. Every other
        /// entry is upserted exactly as given, including renamed local albums whose pending
        /// Operation is preserved. Always returns true.
        /// </summary>
        public bool SetLocalAlbums(Dictionary<Album, int> changedAlbums)
        {

            List<Album> deleteAlbum = new List<Album>();
            List<Album> updateOrCreateAlbum = new List<Album>();
            foreach (KeyValuePair<Album, int> resultAlbum in changedAlbums)
            {
                if (resultAlbum.Value == 3)
                {
                    deleteAlbum.Add(resultAlbum.Key);
                }
                else
                {
                    updateOrCreateAlbum.Add(resultAlbum.Key);
                }
            }

            // Clearing Operation keeps a cloud-deleted album out of GetCreatedAlbums and
            // GetModifyAlbums, and IsDelete 2 keeps it out of GetDeleteAlbums.
            foreach (Album album in deleteAlbum)
            {
                album.Operation = null;
                album.IsDelete = 2;
            }

            // INSERT OR REPLACE overwrites any row that conflicts on a unique key, so every column
            // is taken from the Album object, not merged with the stored row.
            SQLiteDBHelper.Instance.FastExecuteListAsync(
                @"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );", deleteAlbum, SaveManager.Instance.AlbumTrans);

            SQLiteDBHelper.Instance.FastExecuteListAsync(
               @"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );", updateOrCreateAlbum, SaveManager.Instance.AlbumTrans);
            LogHelper.WriteSyncLog("delete Albums count " + deleteAlbum.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "DeleteAlbumsCount", new Dictionary<string, object>
            {
                { "DeleteAlbumsCount",  "delete Albums count " + deleteAlbum.Count}
            });
            LogHelper.WriteSyncLog("update and create Albums count " + updateOrCreateAlbum.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "UpdateAndCreateAlbums", new Dictionary<string, object>
            {
                { "UpdateAndCreateAlbums",  "update and create Albums count " + updateOrCreateAlbum.Count}
            });
            return true;
        }

        /// <summary>
        /// The UPDATE has no WHERE clause, so every AlbumLocalVersion row gets the new version and
        /// a timestamp from TimeHelper.
        /// </summary>
        public void SetLocalAlbumVersion(string albumVersion)
        {
            SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format("UPDATE AlbumLocalVersion SET AlbumListVersion = '{0}', UpdateTime = {1}",
                EscapeSqlText(albumVersion), TimeHelper.GetTimeStamp(DateTime.Now)));
        }

        /// <summary>
        /// Like SetLocalAlbumVersion, this updates every row; the long is formatted directly into
        /// the SQL, with no quoting.
        /// </summary>
        public void SetLocalFileVersion(long fileVersion)
        {
            SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format("UPDATE AlbumLocalVersion SET LatestVersion = {0}, UpdateTime = {1}",
                fileVersion, TimeHelper.GetTimeStamp(DateTime.Now)));
        }

        /// <summary>
        /// Updates SyncToken on every row and leaves UpdateTime unchanged.
        /// </summary>
        public void SetLocalSyncToken(string syncToken)
        {
            SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format("UPDATE AlbumLocalVersion SET SyncToken = '{0}';",
                EscapeSqlText(syncToken)));
        }
        /// <summary>
        /// Merges a page of cloud file changes into GalleryFile. Entries with otype "2" go to
        /// SetRecycleFiles. Entries made by this device are dropped, placeholder albums are
        /// created, and files with pending local changes are skipped. The rest are split into
        /// inserts and updates. The caller's list is changed in place. Always returns true.
        /// </summary>
        public bool SetLocalGeneralFiles(List<FileInfo> changedFiles)
        {
            AppManager.Instance.Gallery.SetSdsmTime(changedFiles);
            // FindAll makes a separate list, so the removals SetRecycleFiles makes on it do not
            // touch changedFiles.
            List<FileInfo> recyFiles = changedFiles.FindAll(x => "2".Equals(x.otype));
            SetRecycleFiles(recyFiles);
            // Must run after the FindAll above; the returned count is the number of otype "2"
            // entries removed.
            int generalCount = changedFiles.RemoveAll(x => "2".Equals(x.otype));
            if (generalCount > 0) { LogHelper.WriteSyncLog("Get Deleted Files Count In  General Files Count : " + generalCount); }
            // Entries whose deviceId equals this machine's ShareData.MacAddressEncrypt are
            // dropped.
            int byItSelfCount = changedFiles.RemoveAll(x => x.deviceId != null && x.deviceId.Equals(ShareData.MacAddressEncrypt));
            if (byItSelfCount > 0) { LogHelper.WriteSyncLog("Get Increase By Itself Count In  General Files Count : " + byItSelfCount); }
            // Runs before the insert so a file whose source album exists only in the cloud gets a
            // placeholder Album row.
            AddDeletedAlbums(changedFiles);
            List<GalleryFile> localSource = GetSource();
            // A file with a local state other than Sync keeps its local version; the cloud copy is
            // discarded.
            changedFiles.RemoveAll(x => localSource.Any(y => y.GalleryState != GalleryState.Sync && y.UniqueId == x.uniqueId));
            List<GalleryFile> upDataFiles = FileInfoToGalleryFile(changedFiles);
            List<GalleryFile> insertFiles = new List<GalleryFile>();
            // Moves each file that is unknown locally and has a FileId into insertFiles.
            // Decrementing i after the removal revisits the index that the next element slid into.
            // Example: [A new, B known] moves A, i becomes -1 and then 0, and B is checked next.
            for (int i = 0; i < upDataFiles.Count; i++)
            {
                // Files with an empty FileId stay in upDataFiles even when unknown locally; the
                // UPDATE below then matches no row for them.
                if (!localSource.Any(x => x.UniqueId == upDataFiles[i].UniqueId) && !(string.IsNullOrEmpty(upDataFiles[i].FileId)))
                {
                    insertFiles.Add(upDataFiles[i]);
                    upDataFiles.Remove(upDataFiles[i]);
                    i--;
                }
            }

            //从updateFiles中剔除本地状态有改变的文件
            IEnumerable<GalleryFile> localChanged = GetSource().Where(x => x.GalleryState != GalleryState.Sync);
            // localChanged is a deferred query over its own GetSource snapshot, so each RemoveAll
            // test re-filters that snapshot.
            upDataFiles.RemoveAll(x => localChanged.Where(y => x.UniqueId == y.UniqueId).Count() > 0);

            // Only the listed columns are overwritten; local-only columns such as GalleryState and
            // LocalPath keep their stored values.
            SQLiteDBHelper.Instance.ExecuteUpdateListAsync(@"UPDATE GalleryFile SET AlbumId =@AlbumId ,IsFavorite = @IsFavorite, RecycleAlbumId = @RecycleAlbumId, RecycleTime = @RecycleTime, FileName = @FileName, Sdsmtime = @Sdsmtime,FileId = @FileId, ThumbFileId = @ThumbFileId, LcdFileId = @LcdFileId WHERE UniqueId == @UniqueId;",
                SaveManager.Instance.GalleryFileTrans.UpdateGalleryFormCloudParameter(upDataFiles));
            // New files are written as full rows; columns that FileInfoToGalleryFile does not set
            // take the GalleryFile defaults.
            SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT OR REPLACE INTO GalleryFile (
                                            UniqueId,
                                            FileId,
                                            VideoThumbId,
                                            Hash,
                                            CreateTime,
                                            FirstUpdateTime,
                                            ThumbFileId,
                                            LcdFileId,
                                            Size,
                                            RecycleAlbumId,
                                            RecycleTime,
                                            Guid,
                                            Expand,
                                            GalleryState,
                                            IsLocalUpload,
                                            LocalUploadTime,
                                            OriginalAlbumId,
                                            ServerAlbumId,
                                            Offset,
                                            LocalPath,
                                            OperateTime,
                                            CoverUniqueId,
                                            ContinuousType,
                                            ContinuousName,
                                            IsDeleted,
                                            FileName,
                                            AlbumId,
                                            IsFavorite,
                                            SavedFileType,
                                            CheckSumn,
                                            Sdsmtime,
                                            VideoDownloadLocalPath          
                                            )
                                            VALUES (
                                            @UniqueId,
                                            @FileId,
                                            @VideoThumbId,
                                            @Hash,
                                            @CreateTime,
                                            @FirstUpdateTime,
                                            @ThumbFileId,
                                            @LcdFileId,
                                            @Size,
                                            @RecycleAlbumId,
                                            @RecycleTime,
                                            @Guid,
                                            @Expand,
                                            @GalleryState,
                                            @IsLocalUpload,
                                            @LocalUploadTime,
                                            @OriginalAlbumId,
                                            @ServerAlbumId,
                                            @Offset,
                                            @LocalPath,
                                            @OperateTime,
                                            @CoverUniqueId,
                                            @ContinuousType,
                                            @ContinuousName,
                                            @IsDeleted,
                                            @FileName,
                                            @AlbumId,
                                            @IsFavorite,
                                            @SavedFileType,
                                            @CheckSumn,
                                            @Sdsmtime,
                                            @VideoDownloadLocalPath  
                                            );", insertFiles, SaveManager.Instance.GalleryFileTrans);
            LogHelper.WriteSyncLog("Insert files Count :" + insertFiles.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "InsertFiles", new Dictionary<string, object>
            {
                { "InsertFiles",  "Insert files Count :" + insertFiles.Count}
            });
            LogHelper.WriteSyncLog("Updata fiels Count : " + upDataFiles.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "UpdataFiles", new Dictionary<string, object>
            {
                { "UpdataFiles",  "Updata fiels Count : " + upDataFiles.Count}
            });
            return true;
        }

        /// <summary>
        /// Converts cloud FileInfo entries to GalleryFile rows. AlbumId and ServerAlbumId are both
        /// set to the cloud albumId. fileType goes through Enum.TryParse, which accepts a member
        /// name or any numeric text; text that fails to parse falls back to FileType.General.
        /// </summary>
        private List<GalleryFile> FileInfoToGalleryFile(List<FileInfo> files)
        {
            List<GalleryFile> insertFiles = new List<GalleryFile>();
            foreach (FileInfo fi in files)
            {
                GalleryFile gf = new GalleryFile()
                {
                    AlbumId = fi.albumId,
                    ServerAlbumId = fi.albumId,
                    CreateTime = fi.createTime,
                    IsFavorite = fi.favorite,
                    FileId = fi.fileId,
                    FileName = fi.fileName,
                    Hash = fi.hash,
                    LcdFileId = fi.lcdFileId,
                    RecycleAlbumId = fi.recycleAlbumId,
                    RecycleTime = fi.recycletime,
                    ThumbFileId = fi.thumbFileId,
                    UniqueId = fi.uniqueId,
                    VideoThumbId = fi.videoThumbId,
                    SavedFileType = Enum.TryParse(fi.fileType, out FileType fileType) ? fileType : FileType.General,
                    Size = fi.size,
                    Expand = fi.expand == null ? null : JsonConvert.SerializeObject(fi.expand),
                    FirstUpdateTime = ConvertHelper.GetFirstUpdateTime(fi.expand, fi.createTime),
                    Sdsmtime = Convert.ToDateTime(fi.sdsmtime)

                };
                // When the gallery classifies the file into a continuous group, the group name,
                // type and cover are copied from the existing entry with the same UniqueId; if
                // there is none, these fields stay unset.
                if (AppManager.Instance.Gallery.ClassifyContinuous(gf, true))
                {
                    GalleryFile originalGf = AppManager.Instance.Gallery.GetContinuous(gf.UniqueId);
                    if (originalGf != null)
                    {
                        gf.ContinuousName = originalGf.ContinuousName;
                        gf.ContinuousType = originalGf.ContinuousType;
                        gf.CoverUniqueId = originalGf.CoverUniqueId;
                    }
                }

                insertFiles.Add(gf);
            }
            return insertFiles;
        }

        /// <summary>
        /// For each file naming a source album (srcAlbumId plus an "album_name" key in expand) that
        /// GetAlbums does not know, writes a placeholder album row with type "3" and IsDelete 2.
        /// Lpath appends the epoch milliseconds directly: name "Trip" at 1234 ms gives
        /// "/Pictures/PC/Trip1234".
        /// </summary>
        private void AddDeletedAlbums(List<FileInfo> changedFiles)
        {
            foreach (FileInfo item in changedFiles)
            {
                // GetAlbums reads the in-memory manager, and this method writes only to the
                // database. Two files with the same unknown srcAlbumId in one batch therefore both
                // pass, and the second INSERT OR REPLACE overwrites the first.
                if (item.srcAlbumId != null && item.expand != null && item.expand.Count > 0 && item.expand.ContainsKey("album_name") && GetAlbums().FindAll(x => x.AlbumId == item.srcAlbumId).Count == 0)
                {
                    Album album = new Album
                    {
                        AlbumId = item.srcAlbumId,
                        AlbumName = item.expand["album_name"].ToString(),
                        AlbumType = "3",
                        CreateTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now),
                        Lpath = "/Pictures/PC/" + item.expand["album_name"].ToString() + ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString(),
                        IsDelete = 2

                    };
                    SQLiteDBHelper.Instance.FastExecuteItemAsync(
                        @"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );", album, SaveManager.Instance.AlbumTrans);
                    LogHelper.WriteSyncLog("add deleted albums " + item.expand["album_name"].ToString());
                }
            }
        }

        /// <summary>
        /// Applies recycle-bin changes. otype "1" entries are inserted under their srcAlbumId,
        /// otype "2" entries are passed to RemoveGalleryFile, and other values are ignored. As in
        /// SetLocalGeneralFiles, entries from this device are dropped and placeholder albums are
        /// created first. The list is changed in place. Always returns true.
        /// </summary>
        public bool SetRecycleFiles(List<FileInfo> changedFiles)
        {
            AppManager.Instance.Gallery.SetSdsmTime(changedFiles);
            int byItSelfCount = changedFiles.RemoveAll(x => x.deviceId != null && x.deviceId.Equals(ShareData.MacAddressEncrypt));
            if (byItSelfCount > 0) { LogHelper.WriteSyncLog("Get Increase By Itself Count In Recy General Files Count : " + byItSelfCount); }
            AddDeletedAlbums(changedFiles);
            List<FileInfo> inputList = new List<FileInfo>();
            List<FileInfo> deleteList = new List<FileInfo>();
            List<string> deleteUids = new List<string>();
            foreach (FileInfo file in changedFiles)
            {
                if ("1".Equals(file.otype))
                {
                    // Replacing albumId before conversion makes both AlbumId and ServerAlbumId
                    // equal to srcAlbumId.
                    file.albumId = file.srcAlbumId;
                    inputList.Add(file);

                }
                else if ("2".Equals(file.otype))
                {
                    deleteList.Add(file);
                    deleteUids.Add(file.uniqueId);
                }
            }

            // Called even when deleteUids is empty.
            AppManager.Instance.Gallery.RemoveGalleryFile(deleteUids);
            if (inputList.Count > 0)
            {
                LogHelper.WriteTraceLog(string.Format("InsertRecycleFiles:Count {0}", inputList.Count));
            }

            // When called from SetLocalGeneralFiles only otype "2" entries arrive, so inputList is
            // empty and this write has no rows.
            SQLiteDBHelper.Instance.FastExecuteListAsync(
                @"INSERT OR REPLACE INTO GalleryFile (
                                            UniqueId,
                                            FileId,
                                            VideoThumbId,
                                            Hash,
                                            CreateTime,
                                            FirstUpdateTime,
                                            ThumbFileId,
                                            LcdFileId,
                                            Size,
                                            RecycleAlbumId,
                                            RecycleTime,
                                            Guid,
                                            Expand,
                                            GalleryState,
                                            IsLocalUpload,
                                            LocalUploadTime,
                                            OriginalAlbumId,
                                            ServerAlbumId,
                                            Offset,
                                            LocalPath,
                                            OperateTime,
                                            CoverUniqueId,
                                            ContinuousType,
                                            ContinuousName,
                                            IsDeleted,
                                            FileName,
                                            AlbumId,
                                            IsFavorite,
                                            SavedFileType,
                                            CheckSumn,
                                            Sdsmtime,
                                            VideoDownloadLocalPath          
                                            )
                                            VALUES (
                                            @UniqueId,
                                            @FileId,
                                            @VideoThumbId,
                                            @Hash,
                                            @CreateTime,
                                            @FirstUpdateTime,
                                            @ThumbFileId,
                                            @LcdFileId,
                                            @Size,
                                            @RecycleAlbumId,
                                            @RecycleTime,
                                            @Guid,
                                            @Expand,
                                            @GalleryState,
                                            @IsLocalUpload,
                                            @LocalUploadTime,
                                            @OriginalAlbumId,
                                            @ServerAlbumId,
                                            @Offset,
                                            @LocalPath,
                                            @OperateTime,
                                            @CoverUniqueId,
                                            @ContinuousType,
                                            @ContinuousName,
                                            @IsDeleted,
                                            @FileName,
                                            @AlbumId,
                                            @IsFavorite,
                                            @SavedFileType,
                                            @CheckSumn,
                                            @Sdsmtime,
                                            @VideoDownloadLocalPath  
                                            );", FileInfoToGalleryFile(inputList), SaveManager.Instance.GalleryFileTrans);
            LogHelper.WriteSyncLog("Add to recy count " + inputList.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "AddToRecy", new Dictionary<string, object>
            {
                {"ToRecy", "Add to recy count " + inputList.Count}
            });
            LogHelper.WriteSyncLog("Del from recy count " + deleteList.Count);
            BiLogManager.Instance.OperateLog(UpLogType.Sync, "0", "DeleteFromRecy", new Dictionary<string, object>
            {
                {"DeleteFromRecy", "Del from recy count " + deleteList.Count}
            });
            return true;
        }

        /// <summary>
        /// Applies a successful album upload. Type "0" and "1" clear Operation, and type "2" also
        /// sets IsDelete 2. Ids not found locally, and any other type, lead to no change. Only
        /// affected albums are upserted, and the write is skipped when there are none.
        /// </summary>
        public void UploadAlbumsSuccess(string[] successAlbums, string type)
        {
            List<Album> localAblums = GetAlbums();
            List<Album> updateAlbums = new List<Album>();
            foreach (string item in successAlbums)
            {
                Album tempAlbum = localAblums.Find(x => x.AlbumId == item);
                if (tempAlbum != null)
                {
                    if ("0".Equals(type))
                    {
                        tempAlbum.Operation = null;
                        updateAlbums.Add(tempAlbum);
                    }
                    else if ("1".Equals(type))
                    {
                        tempAlbum.Operation = null;
                        updateAlbums.Add(tempAlbum);
                    }
                    else if ("2".Equals(type))
                    {
                        tempAlbum.Operation = null;
                        tempAlbum.IsDelete = 2;
                        updateAlbums.Add(tempAlbum);
                    }
                }
            }
            if (updateAlbums.Count > 0)
            {
                SQLiteDBHelper.Instance.FastExecuteListAsync(
                    @"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );", updateAlbums, SaveManager.Instance.AlbumTrans);
            }
        }

        /// <summary>
        /// Handles album-create failures by error code. Code "4" sets Operation "1" through the
        /// album manager only. Code "5" renames the album. Code "21" with an existAlbumId either
        /// revives the album as a modification (same id) or deletes the local album and moves its
        /// files to the existing id. Other codes change no album. The GalleryFile update at the end
        /// runs for all entries.
        /// </summary>
        public void UploadCreatedAlbumsFailed(List<AlbumFailRet> failedRet)
        {
            foreach (AlbumFailRet item in failedRet)
            {
                if (item.errCode == "4")
                {
                    Album albumModel = GetAlbums().Find(x => x.AlbumId == item.albumId);
                    if (albumModel != null)
                    {
                        albumModel.Operation = "1";
                        AppManager.Instance.GalleryAlbums.SetAlbum(item.albumId, albumModel);
                    }

                }
                else if (item.errCode == "5")
                {
                    // ChangeAlbumName writes both the table and the manager.
                    ChangeAlbumName(item.albumId);
                }
                else if (item.errCode == "21" && !string.IsNullOrEmpty(item.existAlbumId))
                {
                    //云端存在相册
                    if (item.existAlbumId == item.albumId)
                    {
                        Album albumModel = GetAlbums().Find(x => x.AlbumId == item.albumId);
                        if (albumModel != null)
                        {
                            albumModel.Operation = "1";
                            albumModel.IsDelete = 0;
                            SQLiteDBHelper.Instance.FastExecuteItemAsync(
                        @"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );", albumModel, SaveManager.Instance.AlbumTrans);

                        }
                    }
                    else
                    {
                        // Deletes the local row, removes the album from display, then moves its
                        // files to the cloud album that already exists.
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Delete From Album WHERE AlbumId = '{0}';", EscapeSqlText(item.albumId)));
                        AppManager.Instance.GalleryAlbums.DeleteDisplayAlbum(item.albumId, true);
                        AppManager.Instance.Gallery.MoveFiles(item.albumId, item.existAlbumId);
                    }


                }
            }
            // Parameters come from UpdateFileAlbumParameter over every failure entry, whatever its
            // code.
            SQLiteDBHelper.Instance.ExecuteUpdateListAsync("UPDATE GalleryFile Set AlbumId = @AlbumId WHERE AlbumId = @AlbumId;",
                SaveManager.Instance.GalleryFileTrans.UpdateFileAlbumParameter(failedRet));
        }

        /// <summary>
        /// Renames an album until its name is unique among all albums in the manager, then writes
        /// the name to the table and to the manager. ChangeName is applied before the first check,
        /// so the name always changes: "Trip" with "Trip(1)" taken gives "Trip(2)". It does nothing
        /// if the manager returns null or lacks the id.
        /// </summary>
        private void ChangeAlbumName(string albumId)
        {
            Dictionary<string, Album> allAlbum = AppManager.Instance.GalleryAlbums.GetAlbums();
            if (allAlbum == null)
            {
                return;
            }

            if (!allAlbum.ContainsKey(albumId))
            {
                return;
            }
            string name = allAlbum[albumId].AlbumName;

            // Ends because each ChangeName step raises the numeric suffix, and the album set is
            // finite.
            while (true)
            {
                name = ChangeName(name);
                if (allAlbum.Values.Any(x => x.AlbumName == name) == false)
                {
                    break;
                }
            }
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format(@"UPDATE Album Set AlbumName = '{0}' WHERE AlbumId = '{1}';", EscapeSqlText(name), EscapeSqlText(allAlbum[albumId].AlbumId)));
            allAlbum[albumId].AlbumName = name;
            AppManager.Instance.GalleryAlbums.SetAlbum(allAlbum[albumId].AlbumId, allAlbum[albumId]);
            LogHelper.WriteTraceLog(allAlbum[albumId].AlbumId + "相册名重复" + name);
        }

        public void UploadDeleteAlbumsFailed(List<AlbumFailRet> failedRet)
        {
        }

        /// <summary>
        /// Only code "301" removes the file; other failures change nothing, so the file keeps the
        /// state GetDeleteFiles selects.
        /// </summary>
        public void UploadDeleteFilesFailed(List<FailRet> failList)
        {

            foreach (FailRet item in failList)
            {
                if (item.errCode == "301")
                {
                    AppManager.Instance.Gallery.RemoveGalleryFile(new List<string> { item.uniqueId });
                }
            }
        }

        /// <summary>
        /// For each success, rebuilds GetSource and searches it linearly, then marks the row Sync
        /// with ServerAlbumId set to its AlbumId. The database update runs even when the file is
        /// not found, in which case ServerAlbumId becomes null. The in-memory copy is updated only
        /// when found.
        /// </summary>
        public void UploadFilesSuccess(List<SuccessRet> successFiles)
        {
            foreach (SuccessRet item in successFiles)
            {
                GalleryFile gf = GetSource().FirstOrDefault(x => x.UniqueId == item.uniqueId);
                SQLiteDBHelper.Instance.ExecuteUpdateAsync(@"UPDATE GalleryFile SET GalleryState = @GalleryState,ServerAlbumId = @ServerAlbumId WHERE UniqueId = @UniqueId;",
                    SaveManager.Instance.GalleryFileTrans.UpdateModfiyFileParameter((int)GalleryState.Sync, gf?.AlbumId, item.uniqueId));
                if (gf != null)
                {
                    gf.GalleryState = GalleryState.Sync;
                    gf.ServerAlbumId = gf.AlbumId;
                    AppManager.Instance.Gallery.SetOriginalSource(item.uniqueId, gf);
                }
            }
        }

        /// <summary>
        /// Only code "5" is handled, by renaming the album; other codes are ignored.
        /// </summary>
        public void UploadModifyAlbumsFailed(List<AlbumFailRet> failedRet)
        {
            foreach (AlbumFailRet item in failedRet)
            {
                if (item.errCode == "5")
                {
                    ChangeAlbumName(item.albumId);
                }
            }
        }

        /// <summary>
        /// For code "104", renames the file inside its album while keeping the extension. "IMG.jpg"
        /// gives "IMG(1).jpg", or "IMG(2).jpg" if that is taken. A name without a dot gets a
        /// numbered suffix with no extension, and ".x" gives "(1).x". Code "301" removes the file.
        /// </summary>
        public void UploadModifyFilesFailed(List<FailRet> failList)
        {
            foreach (FailRet item in failList)
            {
                if (item.errCode == "104")
                {
                    List<GalleryFile> temps = GetSource().Where(x => x.UniqueId == item.uniqueId).ToList();
                    if (temps == null || temps.Count == 0) { continue; }
                    GalleryFile itemModel = temps[0];
                    // The last dot splits the name, so "a.b.jpg" keeps "a.b" as the base and
                    // ".jpg" as the suffix.
                    int dotIndex = itemModel.FileName.LastIndexOf('.');
                    string baseName = dotIndex >= 0 ? itemModel.FileName.Substring(0, dotIndex) : itemModel.FileName;
                    string suffix = itemModel.FileName.Substring(baseName.Length);
                    string name;
                    while (true)
                    {
                        baseName = ChangeName(baseName);
                        name = baseName + suffix;
                        // Uniqueness is checked only among GetSource files with the same AlbumId,
                        // which leaves out top-level files without a FileId.
                        if (GetSource().Where(x => x.AlbumId == itemModel.AlbumId && x.FileName == name).Count() == 0)
                        {
                            break;
                        }
                    }
                    itemModel.FileName = name;
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format(@"Update GalleryFile Set FileName = '{0}' WHERE UniqueId = '{1}';",
                        EscapeSqlText(name),
                        EscapeSqlText(item.uniqueId)));
                    AppManager.Instance.Gallery.SetOriginalSource(item.uniqueId, itemModel);
                }
                else if (item.errCode == "301")
                {
                    AppManager.Instance.Gallery.RemoveGalleryFile(new List<string> { item.uniqueId });
                }
            }
        }

        /// <summary>
        /// Flattens the gallery's original source: top-level files with a non-null FileId, followed
        /// by all members of their continuous groups, whose own FileId is not checked. Any
        /// exception, or a null Gallery, yields an empty list, so callers then see no local files.
        /// </summary>
        private List<GalleryFile> GetSource()
        {
            try
            {
                if (AppManager.Instance.Gallery != null)
                {
                    List<GalleryFile> allList = new List<GalleryFile>();
                    List<GalleryFile> list = AppManager.Instance.Gallery.GetOriginalSource().Where(x => x.FileId != null).ToList();
                    allList.AddRange(list);
                    for (int i = 0; i < list.Count(); i++)
                    {
                        if (list[i] != null && list[i].ContinuousItemList != null && list[i].ContinuousItemList.Count > 0)
                        {
                            allList.AddRange(list[i].ContinuousItemList);
                        }
                    }
                    return allList;
                }
            }
            catch (Exception)
            {
            }
            return new List<GalleryFile>();
        }

        /// <summary>
        /// Returns the values of the album manager's dictionary; a null manager or any exception
        /// yields an empty list.
        /// </summary>
        public List<Album> GetAlbums()
        {
            try
            {
                if (AppManager.Instance.GalleryAlbums != null)
                {
                    return AppManager.Instance.GalleryAlbums.GetAlbums().Values.ToList();
                }
            }
            catch
            {
            }
            return new List<Album>();
        }

        /// <summary>
        /// Collects files that have a Guid but no FileId, from both top-level entries and
        /// continuous group members. Unlike GetSource, top-level entries are not filtered first.
        /// Any exception yields an empty list.
        /// </summary>
        public List<GalleryFile> GetUploadFiles()
        {
            try
            {
                if (AppManager.Instance.Gallery != null)
                {
                    List<GalleryFile> deleteList = new List<GalleryFile>();
                    List<GalleryFile> allList = AppManager.Instance.Gallery.GetOriginalSource().ToList();
                    for (int i = 0; i < allList.Count(); i++)
                    {
                        if (string.IsNullOrEmpty(allList[i].FileId) && !string.IsNullOrEmpty(allList[i].Guid))
                        {
                            deleteList.Add(allList[i]);
                        }

                        if (allList[i] != null && allList[i].ContinuousItemList != null && allList[i].ContinuousItemList.Count > 0)
                        {
                            for (int j = 0; j < allList[i].ContinuousItemList.Count; j++)
                            {
                                if (string.IsNullOrEmpty(allList[i].ContinuousItemList[j].FileId) && !string.IsNullOrEmpty(allList[i].ContinuousItemList[j].Guid))
                                {
                                    deleteList.Add(allList[i].ContinuousItemList[j]);
                                }
                            }
                        }
                    }
                    return deleteList;
                }
            }
            catch (Exception)
            {
            }
            return new List<GalleryFile>();
        }

        /// <summary>
        /// Unlike the other version getters, this returns null when the table is empty or the query
        /// returns null, instead of indexing row 0.
        /// </summary>
        public AlbumLocalVersion GetLocalVersion()
        {
            List<AlbumLocalVersion> alvs = SQLiteDBHelper.Instance.ExecuteReaderList<AlbumLocalVersion>(
                "SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);

            if (alvs == null || alvs.Count <= 0)
            {
                return null;
            }
            return alvs[0];
        }

        /// <summary>
        /// Updates TempVersion, Cursor and RecyCursor on every row, with parameters built by
        /// AlbumLocalVersionTrans.
        /// </summary>
        public void UpDataTempVersion(long tempVersion, string cursor, string recyCursor)
        {
            SQLiteDBHelper.Instance.ExecuteUpdateAsync("UPDATE AlbumLocalVersion SET TempVersion = @TempVersion , Cursor = @Cursor , RecyCursor = @RecyCursor",
                SaveManager.Instance.AlbumLocalVersionTrans.UpdateTempVersionParameter(tempVersion, cursor, recyCursor));
        }

        /// <summary>
        /// Same row-0 read and precondition as GetLocalAlbumVersion; returns ClearVersion as
        /// stored.
        /// </summary>
        public string GetLocalClearVersion()
        {
            string clearVersion = null;
            String querySql = "SELECT * FROM AlbumLocalVersion";
            AlbumLocalVersion model = SQLiteDBHelper.Instance.ExecuteReaderList<AlbumLocalVersion>(querySql, SaveManager.Instance.AlbumLocalVersionTrans)[0];
            if (model != null)
            {
                clearVersion = model.ClearVersion;
            }
            return clearVersion;
        }
    }
}
