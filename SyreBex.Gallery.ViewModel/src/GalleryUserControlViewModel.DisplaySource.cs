/*
 * Maintains the gallery's observable display collections and the state that depends on them. The
 * insert helpers keep a collection sorted newest first, either flat or split into date groups that
 * each start with a DescriptionBar header, and every change is passed through DispatcherHelper.
 * The remove helpers undo this and drop a header once DateGroupCountDictionary no longer holds its
 * date. DisplaySource_CollectionChanged turns each change into running image and video totals that
 * drive the empty-gallery notice and toolbar. ChangeAblumOccupy rebuilds the display under
 * displaySourceLocker, while GetServerTime and CheckCloudDeleteAll reconcile local state with the
 * cloud service.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        #region Common Fun

        /// <summary>
        /// Inserts one image into a date-grouped collection ordered by CreateTime, newest first,
        /// where each group is led by a DescriptionBar header carrying its DateText. A count above
        /// one in DateGroupCountDictionary for the model's date is taken to mean the group's header
        /// already exists, so only the model is added. Otherwise a new header is created with it.
        /// </summary>
        private void InsertDsDateGroup(GalleryFile model, int originIndex, ObservableCollection<GalleryFile> source)
        {
            try
            {
                int sourceCount = source.Count;
                // An empty collection means the model opens the first group, so its header goes in
                // first.
                if (sourceCount == 0)
                {
                    DispatcherHelper.RunSync(() =>
                    {
                        source.Add(new GalleryFile { GalleryItemType = GalleryItemType.DescriptionBar, DateText = model.DateText });//占位图片
                        source.Add(model);
                    });
                }
                else if (model.CreateTime <= source[sourceCount - 1].CreateTime)
                {
                    // Reached when the model is no newer than the last item, so it belongs at the
                    // tail and no scan is needed. With a count above one, its date group is
                    // assumed to be open at the end, so the model is appended under the existing
                    // header. Otherwise a new header opens a group at the end.
                    if (DateGroupCountDictionary.Keys.Contains(model.DateText) && DateGroupCountDictionary[model.DateText] > 1)
                    {
                        DispatcherHelper.RunSync(() =>
                        {
                            source.Add(model);
                        });
                    }
                    else
                    {
                        DispatcherHelper.RunSync(() =>
                        {
                            source.Add(new GalleryFile { GalleryItemType = GalleryItemType.DescriptionBar, DateText = model.DateText });//占位图片
                            source.Add(model);
                        });
                    }
                }
                else
                {
                    // The model is newer than the tail here, so the loop walks from the front to
                    // the first image whose CreateTime is not greater than the model's. Headers
                    // are skipped because only Image items are compared. Example: in [bar A, img A
                    // 90, bar B, img B 40], a model with time 60 fails at index 1 (60 < 90) and
                    // matches at index 3 (60 >= 40).
                    for (int i = 0; i < sourceCount;)
                    {
                        if (source[i].GalleryItemType == GalleryItemType.Image && model.CreateTime >= source[i].CreateTime)
                        {
                            if (DateGroupCountDictionary.Keys.Contains(model.DateText) && DateGroupCountDictionary[model.DateText] > 1)//这种情况 只用插入一个模块，前提是同一时间段的数量大于1才会插入1个item
                            {
                                //当模型的时间点在集合中存在相同时间点时，或者时间点的数量大于1时，不增加占位字符即时间占位字符不用存在多个
                                if (model.DateText == source[i].DateText)
                                {
                                    // When the model has the same date as the matched image,
                                    // inserting at i puts it ahead of that image inside the group,
                                    // after the group's header, keeping newest-first order. In the
                                    // example, a model dated B lands at index 3, between bar B and
                                    // img B 40.
                                    DispatcherHelper.RunSync(() =>
                                    {
                                        source.Insert(i, model);
                                    });
                                    break;
                                }
                                // For a different date whose group already exists, i - 1 is the
                                // slot just before source[i]. When source[i] opens its group, that
                                // slot is the group's header, so the model lands at the end of the
                                // preceding group. In the example, a model dated A goes to index
                                // 2, after img A 90 and before bar B.
                                DispatcherHelper.RunSync(() =>
                                {
                                    source.Insert(i - 1, model);
                                });
                                break;
                            }
                            // For a new date, both items are inserted at i - 1: the model first,
                            // then the header at the same index. This pushes the model down one,
                            // so the order becomes header, model, then the old source[i-1]; in the
                            // example that is bar C, model, bar B, img B 40. Index i is at least 1
                            // whenever the collection begins with a header, so i - 1 is not
                            // negative.
                            DispatcherHelper.RunSync(() =>
                            {
                                source.Insert(i - 1, model);
                                source.Insert(i - 1, new GalleryFile { GalleryItemType = GalleryItemType.DescriptionBar, DateText = model.DateText });//占位符
                            });
                            break;
                        }
                        ++i;
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are reported under the method's name to the BI operate log and to the
                // error log, then swallowed. Items already inserted before the failure stay in
                // place.
                BiLogManager.Instance.OperateLog(UpLogType.NA, new Dictionary<string, object> { { nameof(InsertDsDateGroup), ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Performs the same date-grouped insertion as InsertDsDateGroup, used for recovered items.
        /// The tail test compares against the last Image, found with LastOrDefault, rather than the
        /// last element, so a trailing header cannot decide it. A model equal in CreateTime to that
        /// image is appended after it.
        /// </summary>
        private void InsertDsDateGroupForRecover(GalleryFile model, ObservableCollection<GalleryFile> source)
        {
            try
            {
                int sourceCount = source.Count;
                if (sourceCount == 0)
                {
                    DispatcherHelper.RunSync(() =>
                    {
                        source.Add(new GalleryFile { GalleryItemType = GalleryItemType.DescriptionBar, DateText = model.DateText });//占位图片
                        source.Add(model);
                    });
                }
                else
                {
                    // If the collection holds only headers, lastOne is null and control falls to
                    // the scan, which matches no image and inserts nothing.
                    var lastOne = source.LastOrDefault(x => x.GalleryItemType == GalleryItemType.Image);
                    //先检查下可以不
                    if (lastOne != null && lastOne.CreateTime >= model.CreateTime)
                    {
                        if (DateGroupCountDictionary.Keys.Contains(model.DateText) && DateGroupCountDictionary[model.DateText] > 1)
                        {
                            DispatcherHelper.RunSync(() =>
                            {
                                source.Add(model);
                            });
                        }
                        else
                        {
                            DispatcherHelper.RunSync(() =>
                            {
                                source.Add(new GalleryFile { GalleryItemType = GalleryItemType.DescriptionBar, DateText = model.DateText });//占位图片
                                source.Add(model);
                            });
                        }
                    }
                    else
                    {
                        // The scan and its three insert cases follow InsertDsDateGroup: the same
                        // date inserts at i, another existing date at i - 1, and a new date adds
                        // header and model at i - 1.
                        for (int i = 0; i < sourceCount;)
                        {
                            if (source[i].GalleryItemType == GalleryItemType.Image && model.CreateTime >= source[i].CreateTime)
                            {
                                if (DateGroupCountDictionary.Keys.Contains(model.DateText) && DateGroupCountDictionary[model.DateText] > 1)//这种情况 只用插入一个模块，前提是同一时间段的数量大于1才会插入1个item
                                {
                                    //当模型的时间点在集合中存在相同时间点时，或者时间点的数量大于1时，不增加占位字符即时间占位字符不用存在多个
                                    if (model.DateText == source[i].DateText)
                                    {
                                        DispatcherHelper.RunSync(() =>
                                        {
                                            source.Insert(i, model);
                                        });
                                        break;
                                    }
                                    DispatcherHelper.RunSync(() =>
                                    {
                                        source.Insert(i - 1, model);
                                    });
                                    break;
                                }
                                DispatcherHelper.RunSync(() =>
                                {
                                    source.Insert(i - 1, model);
                                    source.Insert(i - 1, new GalleryFile { GalleryItemType = GalleryItemType.DescriptionBar, DateText = model.DateText });//占位符
                                });
                                break;
                            }
                            ++i;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.NA, new Dictionary<string, object> { { nameof(InsertDsDateGroupForRecover), ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Inserts into a flat collection with no headers, kept in descending order of one key. The
        /// key is FirstUpdateTime if isSortByFirstUpdateTime is set, else RecycleTime if
        /// isSortByRecycleTime is set, else CreateTime; the first flag wins if both are set.
        /// </summary>
        private void InsertDs(GalleryFile model, int originIndex, ObservableCollection<GalleryFile> source, bool isSortByFirstUpdateTime = false, bool isSortByRecycleTime = false)
        {
            try
            {
                int sourceCount = source.Count;
                // Fast path: a model whose key is no greater than the last element's goes straight
                // to the end, so adding items in descending order never scans.
                if (sourceCount > 0)
                {
                    if (isSortByFirstUpdateTime)
                    {
                        if (model.FirstUpdateTime <= source[sourceCount - 1].FirstUpdateTime)
                        {
                            DispatcherHelper.RunSync(() =>
                            {
                                source.Add(model);
                            });
                            return;
                        }
                    }
                    else if (isSortByRecycleTime)
                    {
                        if (model.RecycleTime <= source[sourceCount - 1].RecycleTime)
                        {
                            DispatcherHelper.RunSync(() =>
                            {
                                source.Add(model);
                            });
                            return;
                        }
                    }
                    else
                    {
                        if (model.CreateTime <= source[sourceCount - 1].CreateTime)
                        {
                            DispatcherHelper.RunSync(() =>
                            {
                                source.Add(model);
                            });
                            return;
                        }
                    }

                }

                // Once the fast path has failed, the model's key is above the last element's, so
                // the loop always matches when the collection is non-empty. flag therefore stays
                // true only for an empty collection, and the model is then appended.
                bool flag = true;
                for (int i = 0; i < sourceCount; ++i)
                {
                    long compared1 = 0, compared2 = 0;
                    if (isSortByFirstUpdateTime)
                    {
                        compared1 = model.FirstUpdateTime;
                        compared2 = source[i].FirstUpdateTime;
                    }
                    else if (isSortByRecycleTime)
                    {
                        compared1 = model.RecycleTime;
                        compared2 = source[i].RecycleTime;
                    }
                    else
                    {
                        compared1 = model.CreateTime;
                        compared2 = source[i].CreateTime;
                    }
                    // The model goes before the first element whose key is less than or equal to
                    // its own, so a tie puts the new arrival first. Example with keys [50, 30, 10]
                    // and a model of 30: the tail check fails (30 > 10), index 0 fails (30 < 50),
                    // and index 1 matches, giving [50, 30 new, 30, 10].
                    if (compared1 >= compared2)
                    {
                        DispatcherHelper.RunSync(() =>
                        {
                            source.Insert(i, model);
                        });

                        flag = false;
                        break;
                    }
                }

                if (flag)
                {
                    DispatcherHelper.RunSync(() =>
                    {
                        source.Add(model);
                    });
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.NA, new Dictionary<string, object> { { nameof(InsertDs), ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Removes one image from a date-grouped collection. Once its date has no entry in
        /// DateGroupCountDictionary, it also removes that date's DescriptionBar header. The caller
        /// must update the dictionary before calling, or the header is kept. If several headers
        /// share the date, only the first is removed.
        /// </summary>
        private void RemoveDsDateGroup(GalleryFile model, ObservableCollection<GalleryFile> source)
        {
            try
            {
                DispatcherHelper.RunSync(() =>
                {
                    source.Remove(model);
                });

                if (!DateGroupCountDictionary.ContainsKey(model.DateText))
                {
                    DispatcherHelper.RunSync(() =>
                    {
                        var realTimeModel = source.FirstOrDefault(x => x.GalleryItemType == GalleryItemType.DescriptionBar && x.DateText == model.DateText);
                        if (realTimeModel != null)
                        {
                            source.Remove(realTimeModel);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.NA, new Dictionary<string, object> { { nameof(RemoveDsDateGroup), ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Flat counterpart of RemoveDsDateGroup that removes only the model. A model not found in
        /// the collection leaves it unchanged.
        /// </summary>
        private void RemoveDs(GalleryFile model, ObservableCollection<GalleryFile> source)
        {
            try
            {
                DispatcherHelper.RunSync(() =>
                {
                    source.Remove(model);
                });
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.NA, new Dictionary<string, object> { { nameof(RemoveDs), ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Switches between the empty-gallery state and the normal state using the running totals
        /// kept by DisplaySource_CollectionChanged. When both totals are zero, the notice is shown,
        /// the download-all button is hidden and the system album list is refreshed for
        /// CurrentShowAlbumId. Otherwise the notice is hidden and the button shown.
        /// </summary>
        private void RefreshToolbarStatus()
        {
            if (titleImageCount == 0 && titleVideoCount == 0)
            {
                NoPhotosNoticeVisibility = Visibility.Visible;
                AppManager.Instance.GalleryAlbums.ShowDownloadAll(isDownload: true, visibility: false);
                AppManager.Instance.GalleryAlbums.RefreshDefaultVisibilitySystemAlbumList(CurrentShowAlbumId);
            }
            else
            {
                NoPhotosNoticeVisibility = Visibility.Collapsed;
                AppManager.Instance.GalleryAlbums.ShowDownloadAll(isDownload: true, visibility: true);
            }
        }

        /// <summary>
        /// Keeps titleImageCount and titleVideoCount equal to the Image items in DisplaySource,
        /// counting FileType.video as video and every other file type as image. DescriptionBar
        /// headers are never counted. Replace and Move events change neither total. queueWaitHandle
        /// is set after each event unless an exception is caught first.
        /// </summary>
        private void DisplaySource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // FirstShowDate is cleared on an empty collection before the switch, whatever the
                // action.
                if (DisplaySource.Count == 0)
                {
                    FirstShowDate = string.Empty;
                }

                switch (e.Action)
                {
                    // Reset carries no OldItems, so the totals cannot be reduced item by item and
                    // are zeroed instead, which also puts the toolbar into the empty state.
                    case NotifyCollectionChangedAction.Reset:
                        titleImageCount = 0;
                        titleVideoCount = 0;
                        RefreshToolbarStatus();
                        break;
                    case NotifyCollectionChangedAction.Add:
                        #region 添加图片
                        int addVideoCount = 0;
                        int addImageCount = 0;
                        if (e.NewItems != null)
                        {
                            // Example: adding a header, two photos and one video gives three Image
                            // items, so addVideoCount is 1 and addImageCount is 3 - 1 = 2.
                            var validaddItems = e.NewItems.OfType<GalleryFile>().Where(x => x.GalleryItemType == GalleryItemType.Image);
                            addVideoCount = validaddItems.Count(x => x.FileType == FileType.video);
                            addImageCount = validaddItems.Count() - addVideoCount;
                        }

                        titleImageCount += addImageCount;
                        titleVideoCount += addVideoCount;
                        #endregion

                        // Add hides the notice and the loading indicator directly rather than
                        // through RefreshToolbarStatus, so the download-all button is left as it
                        // is.
                        if (NoPhotosNoticeVisibility == Visibility.Visible)
                        {
                            NoPhotosNoticeVisibility = Visibility.Collapsed;
                        }

                        if (LoadingVisibility == Visibility.Visible)
                        {
                            LoadingVisibility = Visibility.Collapsed;
                        }


                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Remove refreshes the selection and subtracts the removed Image items the
                        // same way Add counts them. RefreshToolbarStatus then switches to the
                        // empty state if both totals reach zero.
                        RefreshSelected();
                        #region 删除图片
                        int removeVideoCount = 0;
                        int removeImageCount = 0;
                        if (e.OldItems != null)
                        {
                            var validRemoveItems = e.OldItems.OfType<GalleryFile>().Where(x => x.GalleryItemType == GalleryItemType.Image);
                            removeVideoCount = validRemoveItems.Count(x => x.FileType == FileType.video);
                            removeImageCount = validRemoveItems.Count() - removeVideoCount;
                        }

                        titleImageCount -= removeImageCount;
                        titleVideoCount -= removeVideoCount;
                        #endregion
                        RefreshToolbarStatus();
                        break;
                }

                queueWaitHandle.Set();
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.NA, new Dictionary<string, object> { { nameof(DisplaySource_CollectionChanged), ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the gallery display for an album switch while holding displaySourceLocker, so
        /// concurrent switches run one after another. A fresh displaySourceTemp is created,
        /// DisplaySource is emptied and AlbumDisplay runs. A non-empty displaySourceTemp then
        /// replaces DisplaySource as a whole and its first item goes to the cover refresh action;
        /// an empty one passes null and leaves DisplaySource cleared. albumId is only written to
        /// the trace logs, and cancellation and thread aborts are swallowed without logging.
        /// </summary>
        private void ChangeAblumOccupy(string albumId, bool highLight = false, GalleryFile centerFile = null)
        {
            LogHelper.WriteTraceLog("ChangeAblumOccupy Thread Start");
            lock (displaySourceLocker)
            {
                try
                {
                    LogHelper.WriteBeginTraceLog(ModuleType.GALLERY, UpLogType.CHANGEALBUMOCCUPY, GetType().Name,
                        nameof(ChangeAblumOccupy), Utils.Helpers.Pairing.PairedWith(nameof(albumId), albumId));
                    displaySourceTemp = new ObservableCollection<GalleryFile>();
                    DispatcherHelper.RunSync(() => { DisplaySource.Clear(); });//多次修改产生Collection修改异常 GP覆盖安装复现 无皮肤情况下非覆盖安装不复现 临时方案：清空
                    AlbumDisplay();

                    DispatcherHelper.RunSync(() =>
                    {
                        if (displaySourceTemp.Count > 0)
                        {
                            DisplaySource = displaySourceTemp;
                            ChangeAlbumRefreshAlbumCoverImageAction?.Invoke(displaySourceTemp[0]);
                        }
                        else
                        {
                            ChangeAlbumRefreshAlbumCoverImageAction?.Invoke(null);
                        }
                        LoadingVisibility = Visibility.Collapsed;
                    });

                    LogHelper.WriteEndTraceLog(ModuleType.GALLERY, UpLogType.CHANGEALBUMOCCUPY, GetType().Name, nameof(ChangeAblumOccupy), Utils.Helpers.Pairing.PairedWith(nameof(albumId), albumId));
                }
                catch (OperationCanceledException)
                {
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.NA, new Dictionary<string, object> { { nameof(ChangeAblumOccupy), ex.Message } });
                    LogHelper.WriteErrorLog(ex.Message);
                }
                finally
                {
                    // The loading indicator is hidden again in finally, queued asynchronously, so
                    // it is cleared even when the rebuild is cancelled or fails.
                    DispatcherHelper.RunAsync(() =>
                    {
                        LoadingVisibility = Visibility.Collapsed;
                    });
                }
            }

            // Highlighting runs after the lock is released, against whichever collection
            // DisplaySource now holds. If IndexOf finds centerFile, it becomes the only selected
            // item, its index goes to ItemSelectedAction, and the virtual panel brings it into
            // view. A null or absent file is skipped.
            if (highLight)
            {
                DispatcherHelper.RunSync(() =>
                {
                    try
                    {
                        if (centerFile == null)
                        {
                            LogHelper.WriteTraceLog("ChangeAblumOccupy highLight : centerFile is null");
                            return;
                        }
                        int index = DisplaySource.IndexOf(centerFile);
                        if (index != -1)
                        {
                            this.SelectDisplayAlbumItemModelList = new List<GalleryFile>();
                            this.SelectDisplayAlbumItemModelList.Add(centerFile);
                            ItemSelectedAction?.Invoke(index);
                            this.RefreshSelected();
                            AppManager.Instance.VirtualPannel.BringToViewByIndex(index);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog("ChangeAblumOccupy highLight:" + ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// 获取服务器时间戳
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private bool GetServerTime(out DateTime time)
        {
            // time starts as local DateTime.Now, so a false return still hands back the local
            // clock. A successful reply (code "0") caches serverTime in ShareData.ServerTime
            // before converting it. A failed reply falls back to that cached value when it is
            // nonzero and still returns true. Only a failed reply with no cache, or an exception,
            // returns false.
            time = DateTime.Now;
            try
            {
                ServerTime serverTime = new ServerTime();
                ServerTimeResponse response = PCInterfaceFactory.Instance.HttpRequest<ServerTimeResponse>(CloudPhotoInterfaceType.GALLERY_GETSERVERTIME, serverTime, "POST");
                if (response != null && !string.IsNullOrEmpty(response.code) && response.code == "0")
                {
                    ShareData.ServerTime = response.serverTime;
                    time = TimeHelper.ConvertStringToDateTime(response.serverTime.ToString());
                    return true;
                }
                else
                {
                    if (ShareData.ServerTime != 0)
                    {
                        time = TimeHelper.ConvertStringToDateTime(ShareData.ServerTime.ToString());
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// local # cloud 校验
        /// </summary>
        /// <returns></returns>
        private bool CheckCloudDeleteAll()
        {
            // Compares the server's clearVersion with the one stored in AlbumLocalVersion to
            // detect that the cloud content was cleared. On a mismatch with a non-empty server
            // value, local GalleryFile rows and the cache folder are deleted, the album delete
            // info is shown, and the stored ClearVersion is updated last before returning true. A
            // missing local row, a failed request or an exception returns false.
            try
            {
                QueryVersionResponse response = PCInterfaceFactory.Instance.HttpRequest<QueryVersionResponse>(CloudPhotoInterfaceType.QUERYVERSION, new QueryVersion(), "POST");
                if (response != null && response.code == 0)
                {
                    var localDbData = SQLiteDBHelper.Instance.ExecuteReaderList<AlbumLocalVersion>("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
                    LogHelper.WriteTraceLog("GetClearVersion By ChangeAlbum :" + response.clearVersion);

                    if (localDbData == null || localDbData.Count == 0)
                    {
                        LogHelper.WriteTraceLog("localVersion is null");
                        return false;
                    }

                    // object.Equals accepts null on either side, so a null local value against a
                    // non-empty server value counts as changed. Only the first AlbumLocalVersion
                    // row is compared.
                    if (!object.Equals(localDbData[0].ClearVersion, response.clearVersion) && !string.IsNullOrEmpty(response.clearVersion))
                    {
                        LogHelper.WriteTraceLog("GetClearVersion By LocalData :" + localDbData[0].ClearVersion);
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM GalleryFile");
                        if (Directory.Exists(ShareData.UserPropertiesShow.CacheFileRealFolder))
                        {
                            LogHelper.WriteTraceLog("Delete CacheFile By ClearVersion Changed (albumChange)");
                            Directory.Delete(ShareData.UserPropertiesShow.CacheFileRealFolder, true);//直接删除文件夹 (移出相册（IsCover移出相册道理相同）光删除本地DB数据) locallate
                        }
                        GetAlbumsStatus.ShowAlbumDeleteInfo?.Invoke(false);
                        // The stored version is written only after the deletions, so if
                        // Directory.Delete throws, this update is skipped and the next check sees
                        // the mismatch again. Single quotes are doubled so the value stays one SQL
                        // string literal.
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync($"UPDATE AlbumLocalVersion SET ClearVersion = '{response.clearVersion.Replace("'", "''")}'");
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            return false;
        }
    }
}
