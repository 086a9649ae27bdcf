/*
 * Keeps a filtered display collection of gallery files in step with the original collection, and
 * keeps the album list and the timeline in step with both. A change to the original source enters
 * through OriginalSource_CollectionChanged. It first refreshes album covers and virtual system
 * albums through AppManager.Instance.GalleryAlbums. It then goes to HandleDisplaySource, which
 * updates the per-date counts and inserts into or removes from the display source. Which files are
 * shown depends on currentShowAblumId. The per-date counts in DateGroupCountDictionary are read
 * and written under DictionaryLocker, and they drive the StartYear and EndYear labels of the
 * timeline. Changes to the display collection are made under displaySourceLocker. Each collection
 * handler logs its exceptions and swallows them instead of passing them back to the code that
 * raised the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using SyreBex.Utils.STP;

namespace SyreBex.Gallery.ViewModel
{
    /// <summary>
    ///     主界面viewModel
    /// </summary>
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        #region private property

        /// <summary>
        /// Raised by TimeLineTopYearChange with the position percentage it receives; nothing
        /// happens while no handler is attached.
        /// </summary>
        public System.Action<double> PostionPerChange;

        //年的位置初始化
        private double startYearPosPer;
        //年份初始化
        private string startYear;
        /// <summary>
        /// Assigned only through EndYear, whose setter also updates bottomTickShow.
        /// </summary>
        private string endYear;
        private bool bottomTickShow;
        private string defaultAblumId;
        private CancellationTokenSource _cancelTime;
        private DateTime _startTime;

        //全部云端数据加载失败
        private bool allDownRequestFailed;

        /// <summary>
        /// Recomputed in the DisplaySource setter from the non-recycled files of the new
        /// collection; every non-recycled file that is not a video counts as an image.
        /// </summary>
        private int titleImageCount;
        private int titleVideoCount;

        /// <summary>
        /// 在UI上显示的图片数量
        /// </summary>
        private int titleImageCountUI;
        private int titleVideoCountUI;

        private double yPosition;
        private string dateMarkText;

        private double _timeLineMaxValue;
        private double _timeLineCurrentValue;

        private long _updataTime = 0;
        private string selectedCountInfo;
        private string firstShowDate;
        private bool isTimeLineVisible;
        private Visibility _noPhotosNoticeVisibility;

        private bool _downLoadEnable;

        private bool _moveEnable;
        private bool _recoverEnable;

        private string _galleryStatus;

        private Visibility _statusTips;

        #endregion

        private bool multipleSelectedMode;

        private string imageTypeSumInfo;

        #region selectModel
        /// <summary>
        /// 移动拖拽的行记录
        /// </summary>
        private List<GalleryFile> _selectDisplayAlbumItemModelList;

        private List<GalleryFile> _dragAlbumItemModelList;

        #endregion

        CurrentGalleryStatus _currentGalleryStatuse;

        /// <summary>
        /// 加载当中的状态框
        /// </summary>
        private Visibility _loadingVisibility;
        private double _scrollViewOffset=0;
        private double _scrollViewDif=0;
        private long lastBriefingTime=0;
        private Visibility _timeLineVisibility;

        private bool _isRecentlyDeletedAlbum;

        public bool isCtrlA = false;

        #region property

        /// <summary>
        /// 显示数据源
        /// </summary>
        public ObservableCollection<GalleryFile> DisplaySource
        {
            get { return displaySource; }
            // The order matters here: handlers are re-hooked and counts are recomputed before
            // SetProperty stores the new collection, so bindings never see a collection whose
            // CollectionChanged is not hooked.
            set
            {
                if (value != null)
                {
                    // Unhooks the current collection before the new one is hooked, so the old
                    // collection stops feeding this view model once it is replaced.
                    displaySource.CollectionChanged -= DisplaySource_CollectionChanged;
                    // Removing the handler before adding it keeps exactly one subscription, even
                    // when the collection already assigned is assigned again.
                    value.CollectionChanged -= DisplaySource_CollectionChanged;
                    value.CollectionChanged += DisplaySource_CollectionChanged;
                    // The query is deferred, so each Count call below enumerates the collection
                    // again. Example: 10 non-recycled files with 3 videos give titleVideoCount 3
                    // and titleImageCount 7.
                    var source = value.Where(x => !x.IsRecycle);
                    titleVideoCount = source.Count(x => x.FileType == FileType.Video);
                    titleImageCount = source.Count() - titleVideoCount;
                    // The handle is signalled on every non-null assignment, before the toolbar
                    // state is recomputed for the new source.
                    queueWaitHandle.Set();
                    RefreshToolbarStatus();
                }

                // Clearing the property to null only detaches the old collection; the title counts
                // keep their last values.
                if (displaySource != null && value == null)
                {
                    displaySource.CollectionChanged -= DisplaySource_CollectionChanged;
                }
                SetProperty(ref displaySource, value);
            }
        }

        #endregion property

        #region collection method

        /// <summary>
        /// 原始数据源的集合发生改变时执行的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OriginalSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Only Add and Remove are handled. Replace, Move and Reset leave covers, date
                // counts and the display source unchanged.
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Covers are refreshed before the display source for the same batch of new
                        // items.
                        RefreshAlbumCover(e.NewItems, NotifyCollectionChangedAction.Add);
                        HandleDisplaySource(e.NewItems, NotifyCollectionChangedAction.Add, e.NewStartingIndex, DisplaySource);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // A Remove uses OldItems, since NewItems carries no items for that action.
                        RefreshAlbumCover(e.OldItems, NotifyCollectionChangedAction.Remove);
                        HandleDisplaySource(e.OldItems, NotifyCollectionChangedAction.Remove, e.NewStartingIndex, DisplaySource);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        break;
                    case NotifyCollectionChangedAction.Move:
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        break;
                }
            }
            catch (Exception ee)
            {
                // The error goes both to the operation log under the method name and to the local
                // error log, and then it is dropped.
                BiLogManager.Instance.OperateLog(UpLogType.Abnormal, new Dictionary<string, object>
                {
                    {
                        "OriginalSource_CollectionChanged",ee.Message
                    }
                });
                LogHelper.WriteErrorLog(ee.Message);
            }
        }

        /// <summary>
        /// 刷新相册封面
        /// </summary>
        /// <param name="item"></param>
        /// <param name="action"></param>
        private void RefreshAlbumCover(IList item, NotifyCollectionChangedAction action)
        {
            // A null item list is ignored, so nothing is refreshed for it.
            if (item != null)
            {
                //只刷新第一行记录
                var model = item.OfType<GalleryFile>().FirstOrDefault();
                // Only the first GalleryFile of the batch is used. A batch of five added files
                // causes one cover refresh, and the value passed is null when the list holds no
                // GalleryFile.
                CallToRefreshAlbumCover(model, action);
            }
        }

        /// <summary>
        /// 刷新相册封面 Local
        /// </summary>
        /// <param name="coverModelList"></param>
        /// <param name="action"></param>
        private void RefreshAlbumCoverLocal(IEnumerable<GalleryFile> coverModelList, NotifyCollectionChangedAction action)
        {
            // Unlike RefreshAlbumCover, this calls the cover refresh once for each file in the
            // sequence.
            foreach (var model in coverModelList)
            {
                CallToRefreshAlbumCover(model, action);
            }
        }

        /// <summary>
        /// 刷新相册封面 
        /// </summary>
        /// <param name="model"></param>
        /// <param name="action"></param>
        private void CallToRefreshAlbumCover(GalleryFile model, NotifyCollectionChangedAction action, AlbumOperateType albumOperateType = AlbumOperateType.CommonOperate, string AlbumId = null, string UniqueId = null)
        {
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    // A recycled file never becomes a cover and never makes a virtual album
                    // appear.
                    if (model != null && !model.IsRecycle)
                    {
                        // The added file itself is offered as the cover candidate for its own
                        // album.
                        AppManager.Instance.GalleryAlbums.RefreshAlbumList(albumOperateType, action, model, model.AlbumId);
                        ToRefreshVirtualSystemAlbumList(model, true);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    //删除动作，刷新相册behind封面
                    GalleryFile modelNext = originalSource.FirstOrDefault(x => x.AlbumId == model.AlbumId && !x.IsRecycle);
                    if (modelNext != null)
                    {
                        AppManager.Instance.GalleryAlbums.RefreshAlbumList(albumOperateType, action, modelNext, modelNext.AlbumId);
                    }
                    else
                    {
                        // No file is left in that album, so a null cover is sent together with the
                        // album id.
                        AppManager.Instance.GalleryAlbums.RefreshAlbumList(albumOperateType, action, null, model.AlbumId);
                        modelNext = model;
                    }
                    ToRefreshVirtualSystemAlbumList(model, false);
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Uses the AlbumId and UniqueId arguments rather than the model: it looks for
                    // another non-recycled file in that album, skipping the file with the given
                    // UniqueId.
                    GalleryFile modelSame = originalSource.FirstOrDefault(x => x.AlbumId == AlbumId && x.UniqueId != UniqueId && !x.IsRecycle);
                    if (modelSame != null)
                    {
                        AppManager.Instance.GalleryAlbums.RefreshAlbumList(albumOperateType, action, modelSame, modelSame.AlbumId);
                    }
                    else
                    {
                        // The album has no other file, so a null cover is sent for the album id
                        // that was passed in.
                        AppManager.Instance.GalleryAlbums.RefreshAlbumList(albumOperateType, action, null, AlbumId);
                        modelSame = model;
                    }
                    // Called with isAdd false, so the type albums are only hidden when they become
                    // empty, never shown.
                    ToRefreshVirtualSystemAlbumList(model, false);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 刷新虚拟系统相册集合，包括media 视频 最近删除,按编辑前的类型刷新.
        /// </summary>
        private void ToRefreshVirtualSystemAlbumList()
        {
            // Recomputes all three virtual albums from originalSource, counting only non-recycled
            // files. Example: 0 favorites, 4 videos and 0 images hide Favorite, show Video and
            // hide Image.
            try
            {
                //收藏数量大于0，则相册中显示
                bool isFavoriteShow = true;
                if (originalSource.Count(x => x.IsFavorite && !x.IsRecycle) <= 0)
                {
                    isFavoriteShow = false;
                }
                AppManager.Instance.GalleryAlbums.RefreshVirtualSystemAlbumList(DefaultSystemAlbumType.Favorite, isFavoriteShow);

                //视频数量大于0，则相册中显示
                int videoCount = originalSource.Count(x => x.FileType == FileType.Video && !x.IsRecycle);
                AppManager.Instance.GalleryAlbums.RefreshVirtualSystemAlbumList(DefaultSystemAlbumType.Video, videoCount > 0);

                //照片数量大于0，则相册中显示
                int imageCount = originalSource.Count(x => x.FileType != FileType.Video && !x.IsRecycle);
                AppManager.Instance.GalleryAlbums.RefreshVirtualSystemAlbumList(DefaultSystemAlbumType.Image, imageCount > 0);
            }
            catch (Exception e)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Abnormal, new Dictionary<string, object>
                {
                    {
                        "ToRefreshVirtualSystemAlbumList",e.Message
                    }
                });
                LogHelper.WriteErrorLog(e.Message);
            }
        }

        /// <summary>
        /// 刷新虚拟系统相册集合，用于刷新某个图集，包括media 视频 最近删除
        /// </summary>
        private void ToRefreshVirtualSystemAlbumList(GalleryFile model, bool isAdd)
        {
            try
            {
                // A null model refreshes nothing, not even the Favorite album.
                if (model == null)
                {
                    return;
                }
                bool isFavoriteShow = true;

                //收藏数量大于0，则相册中显示
                if (originalSource.Count(x => x.IsFavorite && !x.IsRecycle) <= 0)
                {
                    isFavoriteShow = false;
                }

                AppManager.Instance.GalleryAlbums.RefreshVirtualSystemAlbumList(DefaultSystemAlbumType.Favorite, isFavoriteShow);
                // On add, the album for the file's type is only ever shown; this path never hides
                // anything.
                if (isAdd)
                {
                    DefaultSystemAlbumType defaultSystemAlbumType = DefaultSystemAlbumType.Unknown;
                    if (model != null && model.FileType == FileType.Video)
                    {
                        defaultSystemAlbumType = DefaultSystemAlbumType.Video;
                    }
                    if (model != null && model.FileType != FileType.Video)
                    {
                        defaultSystemAlbumType = DefaultSystemAlbumType.Image;
                    }
                    if (defaultSystemAlbumType == DefaultSystemAlbumType.Unknown)
                    {
                        return;
                    }
                    AppManager.Instance.GalleryAlbums.RefreshVirtualSystemAlbumList(defaultSystemAlbumType, true);
                }
                else
                {
                    if (model == null)
                    {
                        return;
                    }
                    // On removal the album the file belonged to is refreshed first, and then the
                    // type album is checked.
                    AppManager.Instance.GalleryAlbums.RefreshDefaultVisibilitySystemAlbumList(model.AlbumId);
                    //视频数量为0，刷新虚拟相册中的视频相册
                    if (model.FileType == FileType.Video)
                    {
                        int videoCount = originalSource.Count(x => x.FileType == FileType.Video && !x.IsRecycle);
                        // The Video album is hidden only when no non-recycled video remains. If 2
                        // videos exist, removing one leaves it visible.
                        if (videoCount == 0)
                        {
                            AppManager.Instance.GalleryAlbums.RefreshVirtualSystemAlbumList(DefaultSystemAlbumType.Video, false);
                        }
                    }
                    else
                    {
                        //照片数量为0，刷新虚拟相册中的照片相册
                        int imageCount = originalSource.Count(x => x.FileType != FileType.Video && !x.IsRecycle);
                        if (imageCount == 0)
                        {
                            AppManager.Instance.GalleryAlbums.RefreshVirtualSystemAlbumList(DefaultSystemAlbumType.Image, false);
                        }
                    }

                }

            }
            catch (Exception e)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Abnormal, new Dictionary<string, object>
                {
                    {
                        "ToRefreshVirtualSystemAlbumList",e.Message
                    }
                });
                LogHelper.WriteErrorLog(e.Message);
            }
        }

        #endregion collection method

        #region timeline

        /// <summary>
        /// 设置时间轴列表
        /// </summary>
        /// <param name="dateText"></param>
        /// <param name="isAdd"></param>
        public bool SetDateGroupCountDictionary(int dateText, bool isAdd = true)
        {
            // The lock makes the count update and the reordering one step for every thread using
            // DictionaryLocker. The return value is true only when a date key is removed entirely.
            lock (DictionaryLocker)
            {
                bool isUifreshTimeLime = false;
                try
                {
                    if (isAdd)
                    {
                        // An existing date only has its count raised. A new date is added with
                        // count 1, and the method returns false in both cases.
                        if (DateGroupCountDictionary.ContainsKey(dateText))
                        {
                            DateGroupCountDictionary[dateText]++;
                            LogHelper.WriteDebugLog("Add:" + dateText.ToString() + "  Total:" + DateGroupCountDictionary[dateText].ToString());
                        }
                        else
                        {
                            DateGroupCountDictionary.Add(dateText, 1);
                            // The dictionary is rebuilt in descending key order, which
                            // SetFirstAndLastYearText depends on. Example: keys 56781234 and
                            // 12345678, after adding 34561234, become 56781234, 34561234,
                            // 12345678.
                            DateGroupCountDictionary = DateGroupCountDictionary.OrderByDescending(t => t.Key)
                                         .ToDictionary(p => p.Key, o => o.Value);
                            SetFirstAndLastYearText();
                            LogHelper.WriteDebugLog("Add:" + dateText.ToString() + "  Total:" + DateGroupCountDictionary[dateText].ToString());
                        }
                    }
                    else
                    {
                        if (DateGroupCountDictionary.Keys.Contains(dateText))
                        {
                            // A count above 1 is only lowered; the key stays and the timeline is
                            // not flagged.
                            if (DateGroupCountDictionary[dateText] > 1)
                            {
                                DateGroupCountDictionary[dateText]--;
                                LogHelper.WriteDebugLog("Remove:" + dateText.ToString() + "  Total:" + DateGroupCountDictionary[dateText].ToString());
                            }
                            else
                            {
                                // The last file for this date is gone, so the key is dropped, the
                                // year labels are recomputed and true is returned.
                                if (DateGroupCountDictionary.Remove(dateText))
                                {
                                    isUifreshTimeLime = true;
                                    SetFirstAndLastYearText();
                                    LogHelper.WriteDebugLog("Clear:" + dateText.ToString() + "  Total:null");
                                }
                            }
                        }
                    }
                    return isUifreshTimeLime;
                }
                catch (Exception e)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.Abnormal, new Dictionary<string, object>
                    {
                        {
                            "SetDateGroupCountDictionary",e.Message
                        }
                    });
                    LogHelper.WriteErrorLog("SetDateGroupCountDictionary:" + e.Message);
                    // On failure the flag set so far is returned, so a partial update can still
                    // report a timeline change.
                    return isUifreshTimeLime;
                }
            }
        }

        public void TimeLineTopYearChange(double percent)
        {
            // Forwards the percentage to whatever handler is attached to PostionPerChange.
            PostionPerChange?.Invoke(percent);
        }

        /// <summary>
        ///  顶部滚动条起始位置
        /// </summary>
        public double StartYearPosPer
        {
            get { return startYearPosPer; }
            set { SetProperty(ref startYearPosPer, value); }
        }

        /// <summary>
        /// 最上年份
        /// </summary>
        public string StartYear
        {
            get { return startYear; }
            set { SetProperty(ref startYear, value); }
        }

        /// <summary>
        /// 最初年份
        /// </summary>
        public string EndYear
        {
            get { return endYear; }
            set
            {
                // The bottom tick is shown only when an end year text exists, and it is set before
                // the year itself is stored.
                BottomTickShow = string.IsNullOrEmpty(value) ? false : true;
                SetProperty(ref endYear, value);
            }
        }

        /// <summary>
        /// 底部时间刻度显示
        /// </summary>
        public bool BottomTickShow
        {
            get { return bottomTickShow; }
            set { SetProperty(ref bottomTickShow, value); }
        }

        /// <summary>
        /// 设置第一年和最后一年的显示
        /// </summary>
        private void SetFirstAndLastYearText()
        {
            // With no dates left, both year labels are cleared.
            if (DateGroupCountDictionary == null || DateGroupCountDictionary.Count < 1)
            {
                StartYear = string.Empty;
                EndYear = string.Empty;
                return;
            }
            else if (DateGroupCountDictionary.Count == 1)
            {
                // With one date, StartYear is taken from the first four digits of an 8-digit key
                // (12345678 gives "1234"), and any other key length gives empty. EndYear stays
                // empty.
                StartYear = DateGroupCountDictionary.FirstOrDefault().Key.ToString().Length == 8 ? DateGroupCountDictionary.FirstOrDefault().Key.ToString().Substring(0, 4) : string.Empty;
                EndYear = string.Empty;
            }
            else if (DateGroupCountDictionary.Count > 1)
            {
                // Because of the descending order, the first key is the largest and the last key
                // is the smallest. Example: keys 56781234 and 12345678 give StartYear "5678" and
                // EndYear "1234".
                string startYearText = DateGroupCountDictionary.FirstOrDefault().Key.ToString().Length == 8 ? DateGroupCountDictionary.FirstOrDefault().Key.ToString().Substring(0, 4) : string.Empty;
                string endYearText = DateGroupCountDictionary.LastOrDefault().Key.ToString().Length == 8 ? DateGroupCountDictionary.LastOrDefault().Key.ToString().Substring(0, 4) : string.Empty;
                StartYear = startYearText;
                // When both ends fall in the same four-digit prefix, EndYear is cleared so only
                // one year label is shown.
                if (Equals(startYearText, endYearText))
                {
                    EndYear = string.Empty;
                    return;
                }
                EndYear = endYearText;
            }
        }

        /// <summary>
        /// Being static, the method shows that DateGroupCountDictionary and DictionaryLocker are
        /// shared by all instances. It returns a copy of the keys taken under the lock, or null if
        /// reading fails, so callers must expect null.
        /// </summary>
        public static int[] GetDateGroupDictionaryKeyList()
        {
            lock (DictionaryLocker)
            {
                try
                {
                    return DateGroupCountDictionary.Keys.ToArray();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        #endregion timeline

        #region dragAndSorce

        /// <summary>
        ///  图集 处理 timeline 数据部分
        /// </summary>
        /// <param name="item"></param>
        /// <param name="action"></param>
        /// <param name="originIndex"></param>
        private void HandleDisplaySource(IList item, NotifyCollectionChangedAction action, int originIndex, ObservableCollection<GalleryFile> source)
        {
            try
            {
                if (item != null)
                {
                    // Only the first file of the batch is handled. An empty list makes ElementAt
                    // throw, and that is caught and logged below.
                    var model = item.OfType<GalleryFile>().ElementAt(0);
                    // A file without an album id is skipped entirely, date counts included.
                    if (model != null && !string.IsNullOrEmpty(model.AlbumId))
                    {
                        // Date counts are updated before the album filter is applied, so the
                        // timeline counts every non-recycled file whatever album is on screen.
                        HandleDateGroupCountDictionary(model, action);
                        //图集操作
                        lock (displaySourceLocker)
                        {
                            // The Pictures view takes every non-recycled file and uses the
                            // date-grouped insert and remove.
                            if (DefaultSystemAlbumType.Pictures.ToString().Equals(currentShowAblumId))
                            {
                                if (!model.IsRecycle)
                                {
                                    ActionJugde(model, action, originIndex, source);
                                }
                            }
                            else if (currentShowAblumId.Equals("default-album-3"))
                            {
                                if (model.IsRecycle)
                                {
                                    ActionJugde(model, action, originIndex, source, false, true);
                                }
                            }
                            else if (DefaultSystemAlbumType.Video.ToString().Equals(currentShowAblumId))
                            {
                                // The Video and Image views order insertions by first update time
                                // and filter on file type.
                                if (!model.IsRecycle && model.FileType == FileType.Video)
                                {
                                    ActionJugde(model, action, originIndex, source, true);
                                }
                            }
                            else if (DefaultSystemAlbumType.Image.ToString().Equals(currentShowAblumId))
                            {
                                if (!model.IsRecycle && model.FileType != FileType.Video)
                                {
                                    ActionJugde(model, action, originIndex, source, true);
                                }
                            }
                            else if (DefaultSystemAlbumType.Favorite.ToString().Equals(currentShowAblumId))
                            {
                                if (!model.IsRecycle && model.IsFavorite)
                                {
                                    ActionJugde(model, action, originIndex, source);
                                }
                            }
                            else if (model.AlbumId == currentShowAblumId && !model.IsRecycle && model.AlbumId == currentShowAblumId)
                            {
                                ActionJugde(model, action, originIndex, source);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Abnormal, new Dictionary<string, object>
                {
                    {
                        "HandleDisplaySource",e.Message
                    }
                });
                LogHelper.WriteErrorLog(e.Message);
            }
        }

        private void HandleDateGroupCountDictionary(GalleryFile model, NotifyCollectionChangedAction action)
        {
            // Recycled files and actions other than Add and Remove never change the date counts.
            if (!model.IsRecycle && action == NotifyCollectionChangedAction.Add)
            {
                SetDateGroupCountDictionary(model.DateText, true);
            }
            else if (!model.IsRecycle && action == NotifyCollectionChangedAction.Remove)
            {
                SetDateGroupCountDictionary(model.DateText, false);
            }
        }

        public Func<GalleryOperateType, bool> DeleteGalleryTwiceCommiteWindow;

        /// <summary>
        /// The Pictures view goes through the date-group helpers and every other view goes through
        /// InsertDs and RemoveDs. The two sort flags only affect insertion, since removal ignores
        /// them.
        /// </summary>
        private void ActionJugde(GalleryFile model, NotifyCollectionChangedAction action, int originIndex, ObservableCollection<GalleryFile> source, bool isSortByFirstUpdateTime = false, bool isSortByRecycleTime = false)
        {
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (DefaultSystemAlbumType.Pictures.ToString().Equals(currentShowAblumId))
                    {
                        InsertDsDateGroup(model, originIndex, source);
                    }
                    else
                    {
                        InsertDs(model, originIndex, source, isSortByFirstUpdateTime, isSortByRecycleTime);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (DefaultSystemAlbumType.Pictures.ToString().Equals(currentShowAblumId))
                    {
                        RemoveDsDateGroup(model, source);
                    }
                    else
                    {
                        RemoveDs(model, source);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Reset:
                    break;

                default:
                    break;
            }
        }

        #endregion dragAndSorce

        public Action CancelAllListBoxItem;

        /// <summary>
        /// 移除结果集中列表项
        /// </summary>
        public System.Action<List<string>> RemoveDetailItem;

        public System.Action<GalleryFile> ChangeAlbumRefreshAlbumCoverImageAction;

        /// <summary>
        /// 鼠标滚轮事件
        /// </summary>
        public Action MouseWheelAction;

        public System.Action<int> ItemSelectedAction;
        public System.Action<bool> TimeLineVisbleChange;

        /// <summary>
        /// 当前动态时间
        /// </summary>
        private int currentDateDynamic;

        private IWorkItemResult workItemResult;
        private string tempDateText;

        private bool _isRuning;

        private bool hasFavorite;
        private bool hasAllVideos;
        private bool hasAllPictures;

        private bool _isDrag;

        public System.Action<string> ShowSameNameDailog;

        public bool doSameOperate;

        private bool singledownload = false;

    }

}
