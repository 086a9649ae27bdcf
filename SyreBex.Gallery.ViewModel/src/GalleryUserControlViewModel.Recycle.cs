/*
 * Keeps the gallery view model's collections and local database in step with cloud state.
 * ContinueAllDown checks the cloud version and then does one of three things: it deletes
 * GalleryFile rows with a non-zero offset and reloads local files, it runs a briefing, or it only
 * reloads, depending on the version and the stored offsets. The delete methods change
 * displaySource inside a lambda passed to AppDispatcherHelper.BeginInvoke, trim the selection list
 * to what is still displayed and drop the matching date header. The album variant then also
 * removes the file from originalSource through RemoveAlbumItem.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using SyreBex.Interface;
using SyreBex.Common;
using System.Collections.Generic;
using SyreBex.Gallery.Model;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Common.Enum;
using SyreBex.Service.Sync;
using SyreBex.Common.Mvvm;
using SyreBex.Utils.Helpers;
using SyreBex.Utils;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Service.Briefing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Specialized;
using SyreBex.Model.ServiceModel;
using SyreBex.Global;
using SyreBex.Global.Enums;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Runtime.ExceptionServices;

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        /// <summary>
        /// 后台继续初始化全量
        /// </summary>
        public async void ContinueAllDown()
        {
            if (_isRuning)
            {
                LogHelper.WriteSyncLog("ContinueAllDown But Is Runing");
                return;//避免重复请求。
            }

            try
            {
                var ret = LockOperation.GetVersion(true);
                // A null response and a non-zero code are handled alike: the failure flag is set
                // and no local data is touched.
                if (ret == null || ret.code != 0)
                {
                    allDownRequestFailed = true;//接口直接请求失败，触发轮询Version
                    LogHelper.WriteSyncLog("ContinueAllDown Get Cloud Version Failed");
                    return;
                }
                // An expired sync token ends the method without changing the database, the
                // collections or allDownRequestFailed.
                if (ret.synctokenExpired)//需要重头请求
                {
                    LogHelper.WriteSyncLog("ContinueAllDown SynctokenExpired Is True");
                    return;
                }
                if (VersionChanged(ret.latestVersion))
                {
                    LogHelper.WriteSyncLog("ContinueAllDown Version Changed");
                    var num = BriefingHelper.Instance.GetMinNum();
                    var max = await SQLiteDBHelper.Instance.CountReaderAsync(string.Format("SELECT Max(Offset) FROM GalleryFile;"));
                    var min = await SQLiteDBHelper.Instance.CountReaderAsync(string.Format("SELECT Min(Offset) FROM GalleryFile;"));
                    // Only a negative minimum offset counts, because a positive min is clamped to
                    // 0. For example, max 500 with min 30 gives a threshold of 500, while max 500
                    // with min -20 gives 480.
                    if (min > 0)
                    {
                        min = 0;
                    }
                    // When num exceeds max plus min, the local offsets are discarded and the files
                    // reloaded; otherwise a briefing runs. For example, num 600 against a
                    // threshold of 480 takes the reset path.
                    if (num > (max + min))
                    {
                        // The delete must come before the offset reset, since once every Offset is
                        // 0 the Offset != 0 filter would match no rows. Rows with a non-zero
                        // GalleryState are kept and only get Offset 0.
                        SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");
                        SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 0;");
                        // Records the cloud's latestVersion as the local version and sets
                        // UpdateTime to 0 before the files are reloaded.
                        SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format("UPDATE AlbumLocalVersion SET LatestVersion = {0}, UpdateTime = {1}", ret.latestVersion, 0));

                        // Failed items are copied to a list before removal, since removing them
                        // from originalSource while the Where query enumerates it would invalidate
                        // the enumerator.
                        var FailedList = this.originalSource.Where(x => x.GalleryState == GalleryState.Failed).ToList();
                        for (int i = 0; i < FailedList.Count; i++)
                        {
                            RemoveItemFromOriginalSource(FailedList[i]);
                        }
                        await UpdataLocalFiles();
                    }
                    else
                    {
                        // NOTE:加载相应的数据
                        var briefingResult = BriefingHelper.Instance.BeginBriefing(BriefingType.BriefingNewSync);
                        LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.Gallery_Common_LoadSettings, GetType().Name, "BriefingResult", briefingResult.ToString());
                        // Only the succeeded and failed outcomes are acted on; any other
                        // BriefingResult ends the method with no further change.
                        if (briefingResult == BriefingResult.BriefingSucceed)
                        {
                            AllDownCompleted();
                        }
                        else if (briefingResult == BriefingResult.BriefingFailed)
                        {
                            allDownRequestFailed = true;//简报请求失败，触发轮询Version                        
                        }
                    }
                }
                else
                {
                    LogHelper.WriteSyncLog("ContinueAllDown Version Not Changed");
                    // An unchanged version skips both the offset check and the briefing and goes
                    // straight to reloading local files.
                    await UpdataLocalFiles();
                }
            }
            catch (Exception ex)
            {
                // The method is async void, so a caller cannot observe its exceptions; catching
                // and logging here keeps them from reaching the synchronization context.
                LogHelper.WriteErrorLog(ex);
            }
            return;
        }
        /// <summary>
        /// 删除指定相册中的图片
        /// </summary>
        public void RemoveAlbumItem(string albumId, List<GalleryFile> multifile)
        {
            // Only the first file of the list is used; an empty list leaves everything unchanged.
            var firstfile = multifile.FirstOrDefault();
            if (firstfile != null)
            {
                // Matching is by UniqueId via object.Equals, so the removed instance may be a
                // different object from the file passed in, and two null ids also count as equal.
                var samegallery = originalSource.FirstOrDefault(x => object.Equals(x.UniqueId, firstfile.UniqueId));
                if (samegallery != null)
                {
                    // originalSource is changed on the dispatcher thread, directly when already on
                    // it. Otherwise Dispatcher.Invoke is used, which blocks the caller until the
                    // removal and the cover refresh have finished.
                    if (Wnd.Dispatcher.Thread == Thread.CurrentThread)
                    {
                        this.originalSource.Remove(samegallery);
                        CallToRefreshAlbumCover(samegallery, NotifyCollectionChangedAction.Remove);
                    }
                    else
                    {
                        Wnd.Dispatcher.Invoke(() =>
                        {
                            this.originalSource.Remove(samegallery);
                            CallToRefreshAlbumCover(samegallery, NotifyCollectionChangedAction.Remove);
                        });
                    }

                }
            }
        }

        /// <summary>
        /// 界面线程所在的对象
        /// </summary>
        private static DispatcherObject Wnd => Application.Current;

        /// <summary>
        /// 选中列表去掉已不在显示列表中的项
        /// </summary>
        private void FilterSelectedItems()
        {
            // Keeps only selected items still present in displaySource, using a linear Contains
            // scan for each one; nothing happens when the selection list is null.
            SelectDisplayAlbumItemModelList?.RemoveAll(x => !displaySource.Contains(x));
        }

        /// <summary>
        /// 删除数据(删除到回收站)
        /// </summary>
        /// <param name="galleryFile">数据源</param>
        public async Task DeleteToRecycle(GalleryFile galleryFile)
        {
            try
            {
                if (galleryFile == null)
                {
                    LogHelper.WriteDebugLog("Delete Files  is Null");
                    return;
                }

                LogHelper.WriteDebugLog("DeleteFromGallery:" + galleryFile.DateText);
                // The whole display update runs in the lambda passed to
                // AppDispatcherHelper.BeginInvoke and is awaited; the surrounding catch handles
                // exceptions that propagate through that await.
                await AppDispatcherHelper.BeginInvoke(string.Empty, UpLogType.DelToRecycle_Sync, () =>
                {
                    var deleteSuccess = false;
                    // Outside the recently-deleted album the file is removed from the display.
                    // Inside it, the file is inserted into displaySource instead, and
                    // deleteSuccess stays false, so no selection or header cleanup happens.
                    if (!object.Equals(currentShowAblumId, GlobalConstDescription.DEFAULEALBUM_RECENTLYDELETED))
                    {
                        if (object.Equals(currentShowAblumId, galleryFile.AlbumId))
                        {
                            // For a file of the current album, deleteSuccess mirrors whether the
                            // file was actually found in displaySource.
                            if (displaySource.Remove(galleryFile))
                            {
                                deleteSuccess = true;
                                LogHelper.WriteDebugLog("DeleteToRecycle:" + galleryFile.DateText);
                            }
                            else
                            {
                                deleteSuccess = false;
                                LogHelper.WriteDebugLog("DeleteToRecycleFailed:" + galleryFile.DateText);
                            }
                        }
                        else
                        {
                            // For a file from another album, removal is attempted through the
                            // DisplaySource property and counted as a success even when nothing
                            // was removed, so cleanup still runs.
                            if (!DisplaySource.Remove(galleryFile))
                            {
                                LogHelper.WriteDebugLog("DeleteToRecycleFailed:" + galleryFile.DateText);
                            }
                            deleteSuccess = true;
                        }
                    }
                    else
                    {
                        // Files whose ContinuousType is Bottom are not inserted. Others are placed
                        // at their index in originalSource, which is -1 if the file is not there.
                        if (!Equals(galleryFile.ContinuousType, ContinuousShootingType.Bottom))
                        {
                            InsertDs(galleryFile, originalSource.IndexOf(galleryFile), displaySource, false, true);
                        }
                    }
                    if (deleteSuccess)
                    {
                        //相册日期需要处理
                        FilterSelectedItems();

                        // The first DateNOHead item carrying the deleted file's DateText is
                        // removed if one exists.
                        var deletehead = displaySource.FirstOrDefault(x => x.GalleryItemType == GalleryItemType.DateNOHead && x.DateText == galleryFile.DateText);

                        if (deletehead != null)
                        {
                            if (displaySource.Remove(deletehead))
                            {
                                LogHelper.WriteDebugLog("DeleteDateGroupHead:" + deletehead.DateText);
                            }
                            else
                            {
                                LogHelper.WriteDebugLog("DeleteDateGroupHead failed:" + deletehead.DateText);
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Unlike DeleteToRecycle, this variant ignores the current album. It always trims the
        /// selection and the date header, whether or not the file was found in displaySource, and
        /// then removes the file from originalSource.
        /// </summary>
        public async Task DeleteToRecycleForAlbum(GalleryFile galleryFile, string albumid)
        {
            try
            {
                if (galleryFile == null)
                {
                    LogHelper.WriteDebugLog("Delete Files  is Null");
                    return;
                }

                await AppDispatcherHelper.BeginInvoke(string.Empty, UpLogType.DelToRecycle_Sync, () =>
                {
                    if (displaySource.Remove(galleryFile))
                    {
                        LogHelper.WriteDebugLog("DeleteToRecycle:" + galleryFile.DateText);
                    }
                    else
                    {
                        LogHelper.WriteDebugLog("DeleteToRecycleFailed:" + galleryFile.DateText);
                    }

                    //相册日期需要处理
                    FilterSelectedItems();

                    var deletehead = displaySource.FirstOrDefault(x => x.GalleryItemType == GalleryItemType.DateNOHead && x.DateText == galleryFile.DateText);

                    if (deletehead != null)
                    {
                        if (displaySource.Remove(deletehead))
                        {
                            LogHelper.WriteDebugLog("DeleteDateGroupHead:" + deletehead.DateText);
                        }
                        else
                        {
                            LogHelper.WriteDebugLog("DeleteDateGroupHead failed:" + deletehead.DateText);
                        }
                    }
                    //移除相册中的图片
                    RemoveAlbumItem(albumid, new List<GalleryFile> { galleryFile });
                });
            }
            catch (Exception ex)
            {
                // Caught exceptions are logged and not rethrown, so the returned Task still
                // completes normally when the update failed.
                LogHelper.WriteErrorLog(ex);
            }
        }
    }
}
