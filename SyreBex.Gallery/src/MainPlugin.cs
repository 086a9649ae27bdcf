/*
 * Decides whether the gallery module can open and in which sync mode, then builds its view on
 * demand. EnterModuleHandle runs CacheAlbumData on a worker thread. That method reads the local
 * AlbumLocalVersion row and compares it with the result of LockOperation.GetVersion. It may clear
 * or reset GalleryFile offsets and records the outcome in _syncMode. GetMainControl and Loaded
 * read that shared mode to choose whether to build a Gallery, start a home sync or refresh local
 * files, and Dispose releases the control and puts the mode back to Init.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Briefing;
using SyreBex.Service.Sync;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.Gallery
{
    public class MainPlugin : PluginBase
    {
        /// <summary>
        /// Created on the first GetMainControl call that is not Offline, reused after that, and
        /// null again after Dispose.
        /// </summary>
        private Gallery _gallery;
        /// <summary>
        /// Written by CacheAlbumData, read by GetMainControl and Loaded, and reset by Dispose.
        /// </summary>
        private SyncMode _syncMode = SyncMode.Init;

        public override void Dispose()
        {
            // If no control was ever built there is nothing to release.
            if (_gallery == null)
            {
                return;
            }

            _gallery.DisposeGalleryUserControl();
            _gallery = null;
            // Without this reset, a later CacheAlbumData that takes the HasDownAll == 1 path would
            // reuse the old mode, because that path never assigns _syncMode.
            _syncMode = SyncMode.Init;
        }

        /// <summary>
        /// 进入图库时需要执行的方法
        /// </summary>
        public override async Task<bool> EnterModuleHandle()
        {
            // True lets the module open; false comes from the Offline case or from an exception
            // inside CacheAlbumData.
            return await CacheAlbumData();
        }

        /// <summary>
        /// 获取主控件
        /// </summary>
        /// <returns></returns>
        public override Control GetMainControl()
        {
            if (_syncMode == SyncMode.Offline)
            {
                // Offline is set only when there is no local version row and the cloud version
                // could not be read, so there is no view to show.
                return null;
            }

            // The mode in effect at the first call is passed to the Gallery constructor, and later
            // mode changes do not rebuild the control.
            return _gallery ?? (_gallery = new Gallery(_syncMode));
        }

        /// <summary>
        /// 获取主控件所在全模块类型
        /// </summary>
        /// <returns></returns>
        public override ModuleType GetModuleType()
        {
            return ModuleType.Gallery;
        }

        public override void Loaded()
        {
            // Init remains here when the local row already has HasDownAll == 1, and OnlineAlbum
            // means the cloud was unreachable or not newer.
            if (_syncMode == SyncMode.Init || _syncMode == SyncMode.OnlineAlbum)
            {
                //任务栏打开,执行load时触发此处
                Console.WriteLine("触发打开图库");
                SyncHelper.Sync(SyncType.GalleryHome);
            }

            if (ShareData.IsFirstDown && _syncMode != SyncMode.Init)
            {
                // The refresh is not awaited, so Loaded returns at once and any exception inside
                // it never reaches this method.
                Task.Run(async () =>
                {
                    await _gallery._viewModel.GalleryUserControlViewModel.UpdataLocalFiles();
                });
            }
        }

        private async Task<bool> CacheAlbumData()
        {
            // The whole check runs on the thread pool, so GetVersion and the synchronous
            // ExecuteNonQuery calls stay off the caller's thread.
            return await Task.Run(async () =>
            {
                try
                {
                    //查询Gallery本地版本
                    var albumLocalVersions =
                        await SQLiteDBHelper.Instance.ExecuteReaderListAsync<AlbumLocalVersion>(
                            "SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);

                    // An empty table or a null first row both count as having no local album data.
                    if (albumLocalVersions == null || albumLocalVersions.Count <= 0 || albumLocalVersions[0] == null)
                    {
                        //本地没有记录-说明本地没有数据(查询了云端进行判断)
                        var versionResult = LockOperation.GetVersion();
                        if (versionResult == null ||
                            versionResult.code != 0)
                        {
                            // With no local data and no usable cloud version, the mode becomes
                            // Offline and the module does not open.
                            _syncMode = SyncMode.Offline;
                            return false;
                        }
                        else
                        {
                            // The new row is seeded from the cloud version, and BriefingTime,
                            // RecyCursor and Cursor keep their default values.
                            var version = new AlbumLocalVersion
                            {
                                AlbumVersion = versionResult.albumVersion,
                                AlbumListVersion = versionResult.albumListVersion,
                                LatestVersion = versionResult.latestVersion,
                                ClearVersion = versionResult.clearVersion,
                                SyncToken = versionResult.synctoken,

                                //预留空位
                                TempVersion = -1
                            };
                            // When the cloud's latestVersion is 0, the row is stored as fully
                            // downloaded with the current timestamp, so the next entry skips the
                            // cloud comparison.
                            if (versionResult.latestVersion == 0)
                            {
                                version.HasDownAll = 1;
                                version.UpdateTime = TimeHelper.GetTimeStamp(DateTime.Now);
                            }

                            //清除 Offset 不为 0 的 Local 文件
                            SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");

                            //重置全部 GalleryFile Offset 为 0
                            SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 0;");

                            // The delete and the insert are awaited in order, so the new row exists
                            // before this method returns true.
                            await SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM AlbumLocalVersion");

                            await SQLiteDBHelper.Instance.FastExecuteItemAsync<AlbumLocalVersion>(@"INSERT OR REPLACE INTO AlbumLocalVersion (
                                            SyncToken,
                                            BriefingTime,
                                            RecyCursor,
                                            Cursor,
                                            TempVersion,
                                            HasDownAll,
                                            UpdateTime,
                                            ClearVersion,
                                            LatestVersion,
                                            AlbumListVersion,
                                            AlbumVersion
                                            )
                                            VALUES (
                                                @SyncToken,
                                                @BriefingTime,
                                                @RecyCursor,
                                                @Cursor,
                                                @TempVersion,
                                                @HasDownAll,
                                                @UpdateTime,
                                                @ClearVersion,
                                                @LatestVersion,
                                                @AlbumListVersion,
                                                @AlbumVersion
                                            );", version, SaveManager.Instance.AlbumLocalVersionTrans);

                            // After the reset, every remaining GalleryFile row has Offset 0.
                            _syncMode = SyncMode.OnlineQueueAlbum;
                        }
                        return true;
                    }

                    var albumLocalVersion = albumLocalVersions[0];

                    // A row with HasDownAll == 1 skips all cloud checks and leaves _syncMode as it
                    // was.
                    if (albumLocalVersion != null && albumLocalVersion.HasDownAll != 1)
                    {
                        //本地有记录-本地有数据但是可能没有同步完成(也需要查询云端)
                        var cloudVersion = LockOperation.GetVersion();
                        if (cloudVersion == null ||
                            cloudVersion.code != 0)
                        {
                            // The cloud could not be read but local data exists, so the module
                            // still opens in OnlineAlbum mode.
                            _syncMode = SyncMode.OnlineAlbum;
                        }
                        else
                        {
                            if (cloudVersion.latestVersion > albumLocalVersion.LatestVersion)
                            {
                                //如果存在本地记录与云端同步结果不同则需要清除本地记录-强制更新
                                var recyMinNum = BriefingHelper.Instance.GetMinNum();
                                var galleryMaxOffset =
                                    await SQLiteDBHelper.Instance.CountReaderAsync(
                                        "SELECT Max(Offset) FROM GalleryFile;");
                                var galleryMinOffset =
                                    await SQLiteDBHelper.Instance.CountReaderAsync(
                                        "SELECT Min(Offset) FROM GalleryFile;");
                                // This caps the minimum at 0 so that only negative offsets widen
                                // the span. For example, max 120 and min 5 give a span of 120,
                                // while max 120 and min -30 give 90.
                                if (galleryMinOffset > 0)
                                {
                                    galleryMinOffset = 0;
                                }

                                // When recyMinNum exceeds the span (say 150 against 90), local
                                // offsets are discarded and LatestVersion jumps to the cloud value
                                // with UpdateTime 0. Otherwise the existing offsets are kept for
                                // an incremental Sync.
                                if (recyMinNum > (galleryMaxOffset + galleryMinOffset))
                                {
                                    //清除 Offset 不为 0 的 Local 文件
                                    SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");

                                    //重置全部 GalleryFile Offset 为 0
                                    SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 0;");

                                    //重置相册版本
                                    SQLiteDBHelper.Instance.ExecuteNonQuery(
                                        $"UPDATE AlbumLocalVersion SET LatestVersion = {cloudVersion.latestVersion}, UpdateTime = {0}"
                                        );

                                    _syncMode = SyncMode.OnlineQueueAlbum;
                                }
                                else
                                {
                                    // The existing offsets still fall within recyMinNum, so the
                                    // local data is kept.
                                    _syncMode = SyncMode.Sync;
                                }
                            }
                            else
                            {
                                // The cloud is not newer than the local LatestVersion.
                                _syncMode = SyncMode.OnlineAlbum;
                            }
                        }
                    }
                    // No branch after the first early return assigns Offline, so this is false
                    // only when Offline is left over from an earlier call.
                    return _syncMode != SyncMode.Offline;
                }
                catch (Exception e)
                {
                    // On any exception the error is logged and false is returned, and _syncMode
                    // keeps whatever value it had reached.
                    LogHelper.WriteErrorLog(e);
                    return false;
                }
            });
        }
    }
}
