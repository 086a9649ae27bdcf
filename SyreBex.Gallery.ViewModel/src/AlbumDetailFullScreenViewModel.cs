/*
 * Drives a full-screen viewer for one gallery file, shown and hidden through Visibility. Other
 * code reaches it mostly by named Messenger messages: an open message makes it visible, a show
 * message loads a DisplayInfo, and later thumbnail, LCD-image and download-percent messages update
 * the picture only while visible and only for the file that Show recorded. Image changes, rotation
 * and video-control handoff go out through events the view subscribes to. Commands send
 * navigation, play, favorite and close requests back out as messages. Show must come after Open,
 * because Show returns early while the viewer is collapsed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils.Helpers;

namespace SyreBex.Gallery.ViewModel
{
    public class AlbumDetailFullScreenViewModel :
        BindableBase,
        IAlbumDetailFullScreen
    {
        #region UI相关属性

        private Visibility _visibility = Visibility.Collapsed;

        public Visibility Visibility
        {
            get { return _visibility; }
            set { SetProperty(ref _visibility, value); }
        }

        private bool isVideo;

        public bool IsVideo
        {
            get { return isVideo; }
            set { SetProperty(ref isVideo, value); }
        }

        private bool isGif;

        public bool IsGif
        {
            get { return isGif; }
            set { SetProperty(ref isGif, value); }
        }

        private Visibility hasLcd = Visibility.Collapsed;

        public Visibility HasLcd
        {
            get { return hasLcd; }
            set { SetProperty(ref hasLcd, value); }
        }

        private Visibility bkgImageVisible = Visibility.Collapsed;

        public Visibility BkgImageVisible
        {
            get { return bkgImageVisible; }
            set { SetProperty(ref bkgImageVisible, value); }
        }

        private Visibility _shadowVisibility = Visibility.Collapsed;

        public Visibility ShadowVisibility
        {
            get { return _shadowVisibility; }
            set { SetProperty(ref _shadowVisibility, value); }
        }


        private bool isFavorite;

        public bool IsFavorite
        {
            get { return isFavorite; }
            set { SetProperty(ref isFavorite, value); }
        }

        private bool _isOpenPopup = false;

        public bool IsOpenPopup
        {
            get
            {
                return _isOpenPopup;
            }
            set
            {
                SetProperty(ref _isOpenPopup, value);
            }
        }

        private Visibility _isVisibility = Visibility.Visible;
        public Visibility IsVisibility
        {
            get
            {
                return _isVisibility;
            }
            set
            {
                SetProperty(ref _isVisibility, value);
            }
        }


        private CurrentGalleryStatus _galleryStatus = CurrentGalleryStatus.All;

        public CurrentGalleryStatus GalleryStatus
        {
            get { return _galleryStatus; }
            set { SetProperty(ref _galleryStatus, value); }
        }

        private GalleryFile _selectedalbumitem;

        public GalleryFile SelectedAlbumItem
        {
            get { return _selectedalbumitem; }
            set { SetProperty(ref _selectedalbumitem, value); }
        }

        /// <summary>
        /// Show copies these from DisplayInfo; nothing in this class reads them back.
        /// </summary>
        public bool IsAtLeft;
        public bool IsAtRight;

        #endregion

        #region 事件
        public event Action<string, bool> ChangeImage;

        public event Action ResetImage;

        public event Action<Rotation> RotateAction;

        public event Action<double> ChangeLoadPercentAction;

        public event Action<object> SetVideoControlAction;

        public event Action<bool> VideoPlayingChange;

        #endregion

        #region command

        public RelayCommand CloseCommand { get; set; }

        public RelayCommand ToLeftCommand { get; set; }

        public RelayCommand ToRightCommand { get; set; }

        public RelayCommand PlayVideoCommand { get; set; }

        public RelayCommand CollectionCommand { get; set; }

        public RelayCommand RotateCommand { get; set; }

        public RelayCommand ShowInfoCommand { get; set; }
        public RelayCommand MouseEnterCommand { get; set; }   

        public RelayCommand MouseLeaveCommand { get; set; }
        #endregion


        /// <summary>
        /// Once started, it fires after three seconds and stops itself on the first tick, so each
        /// start hides the controls at most once.
        /// </summary>
        public DispatcherTimer _timerOperateHidden = new DispatcherTimer();

        public AlbumDetailFullScreenViewModel()
        {
            CloseCommand = new RelayCommand(CloseWindow);
            ToLeftCommand = new RelayCommand(ImageToLeft);
            ToRightCommand = new RelayCommand(ImageToRight);
            PlayVideoCommand = new RelayCommand(Play);
            CollectionCommand = new RelayCommand(ImageCollection);
            RotateCommand = new RelayCommand(ImageRotate);
            ShowInfoCommand = new RelayCommand(ImageShowInfo);

            // Handlers are wired to message names here; two different close messages both route to
            // CloseWindow, whose collapsed check turns a repeated close into a no-op.
            Messenger.Instance().Register("CloseFullScreen", CloseWindow);
            Messenger.Instance().Register<string>("AblumDetailFullScreenLcdHasDown", ShowLcd);
            Messenger.Instance().Register<DisplayInfo>("AblumDetailFullScreenShow", Show);
            Messenger.Instance().Register<FileDownLoadPercent>("LcdDownLoadPercentChanged", DownLoadPercentChanged);
            Messenger.Instance().Register<object>("AblumDetailFullScreenOpen",Open);
            Messenger.Instance().Register("CloseAlbumDetailFullScreen",CloseWindow);
            Messenger.Instance().Register<string>("AblumDetailFullScreenThumbNailHasDown", ShowThumbNail);

            _timerOperateHidden.Interval = TimeSpan.FromSeconds(3);
            _timerOperateHidden.Tick += _timerOperateHidden_Tick;
        }

        private void _timerOperateHidden_Tick(object sender, EventArgs e)
        {
            // Stopped first so the tick acts once per start. With no PopupIsOpen subscriber the
            // result is null, which is not false, so the controls stay visible; they collapse only
            // when a subscriber reports the popup closed.
            _timerOperateHidden.Stop();
            bool? isOpen = PopupIsOpen?.Invoke();
            if (isOpen == false)
            {
                IsVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Asked by the timer tick whether the info popup is open; with several handlers attached,
        /// only the last one's return value counts.
        /// </summary>
        public event Func<bool> PopupIsOpen;

        #region functions

        /// <summary>
        /// Makes the viewer visible before any Show arrives; a non-null argument is handed to the
        /// view through SetVideoControlAction, and a null one is ignored.
        /// </summary>
        private void Open(object videoControl)
        {
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN, GetType().Name, "Open");
            Visibility = Visibility.Visible;
            if (videoControl != null)
            {
                SetVideoControlAction?.Invoke(videoControl);
            }
            LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN, GetType().Name, "Open");
        }


        /// <summary>
        /// Forwards download progress only while visible and only for the file Show last loaded, so
        /// progress reports for any other file are dropped.
        /// </summary>
        private void DownLoadPercentChanged(FileDownLoadPercent obj)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }
            if (ChangeLoadPercentAction != null && obj.FileId.Equals(currentFileId))
            {
                ChangeLoadPercentAction.Invoke(obj.PercentValue);
            }
        }

        /// <summary>
        /// Called when a plain thumbnail is ready and matched against currentFileId only, not the
        /// Guid. On a match it shows the thumbnail with HasLcd visible and the shadow on, the same
        /// state Show sets for a thumbnail-only file.
        /// </summary>
        private void ShowThumbNail(string uniqueId)
        {

            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN, GetType().Name, "ShowThumbNail", Pairing.PairedWith("uniqueId", uniqueId), Pairing.PairedWith("currentFileId",currentFileId));

            if (Visibility != Visibility.Visible)
            {
                return;
            }
            if (uniqueId.Equals(currentFileId))
            {
                if (ChangeImage != null)
                {
                    ChangeImage.Invoke(ShareData.CacheThumbNailFolder + currentFileId, isGif);
                }
                HasLcd = Visibility.Visible;
                BkgImageVisible = Visibility.Collapsed;
                ShadowVisibility = Visibility.Visible;
            }
            LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN, GetType().Name, "ShowThumbNail");
        }

        /// <summary>
        /// Called when an LCD image is ready and matched against either the UniqueId or the Guid of
        /// the current file. It swaps the picture to the LCD cache file and collapses HasLcd and
        /// the shadow, matching what Show does when the LCD file already exists; isGif comes from
        /// the last Show.
        /// </summary>
        private void ShowLcd(string fileId)
        {
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN, GetType().Name, "ShowLcd", Pairing.PairedWith("fileId", fileId), Pairing.PairedWith("currentFileId", currentFileId));

            if (Visibility != Visibility.Visible)
            {
                return;
            }
            if (fileId.Equals(currentFileId) || fileId.Equals(currentGuid))
            {
                if (ChangeImage != null)
                {
                    ChangeImage.Invoke(ShareData.CacheLcdThumbNailFolder + fileId, isGif);
                }
                HasLcd = Visibility.Collapsed;
                ShadowVisibility = Visibility.Collapsed;
            }
            LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN, GetType().Name, "ShowLcd");
        }


        /// <summary>
        /// Identity of the file Show last loaded; thumbnail, LCD and progress messages are compared
        /// against these, and currentGuid only by ShowLcd.
        /// </summary>
        string currentFileId;
        string currentGuid;
        private void Show(DisplayInfo info)
        {
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN, GetType().Name, "Show", Pairing.PairedWith("uniqueId",info.model?.UniqueId));
            
            // SelectedAlbumItem and the popup state update even while collapsed, so the close log
            // later still has the item; everything after the visibility check needs the viewer to
            // be visible.
            SelectedAlbumItem = info.model;

            IsOpenPopup = false;


            if (Visibility != Visibility.Visible)
            {
                return;
            }

            // The rotation counter returns to its start so the next rotate click applies
            // (Rotation)1, unless the RotationIndex step below changes it.
            index = 1;

            ResetImage.Invoke();
            BkgImageVisible = Visibility.Collapsed;

            GalleryStatus = info.galleryStatus;

            currentFileId = info.model.UniqueId;
            currentGuid = info.model.Guid;

            IsFavorite = info.model.IsFavorite;
            IsAtLeft = info.IsAtLeft;
            IsAtRight = info.IsAtRight;

            IsVideo = info.model.FileType == FileType.Video;
            // Exact comparison with the lowercase string .gif, written to the field directly
            // rather than through the property.
            isGif = Path.GetExtension(info.model.FileName) == ".gif";
            ShadowVisibility = Visibility.Visible;


            // Picks the first cached image found in this order: LCD by UniqueId, LCD by Guid,
            // thumbnail by UniqueId, thumbnail by Guid. An LCD hit collapses HasLcd and the
            // shadow, and a thumbnail hit shows HasLcd and keeps the shadow set above. With no
            // file, the background image shows and the shadow hides. None of this runs when
            // ChangeImage has no subscriber.
            if (ChangeImage != null)
            {
                if (File.Exists(ShareData.CacheLcdThumbNailFolder + info.model.UniqueId))
                {
                    ChangeImage.Invoke(ShareData.CacheLcdThumbNailFolder + info.model.UniqueId, IsGif);
                    HasLcd = Visibility.Collapsed;
                    ShadowVisibility = Visibility.Collapsed;
                }
                else if (File.Exists(ShareData.CacheLcdThumbNailFolder + info.model.Guid))
                {
                    ChangeImage.Invoke(ShareData.CacheLcdThumbNailFolder + info.model.Guid, IsGif);
                    HasLcd = Visibility.Collapsed;
                    ShadowVisibility = Visibility.Collapsed;
                }
                else if (File.Exists(ShareData.CacheThumbNailFolder + info.model.UniqueId))
                {
                    ChangeImage.Invoke(ShareData.CacheThumbNailFolder + info.model.UniqueId, IsGif);
                    HasLcd = Visibility.Visible;
                }
                else if (File.Exists(ShareData.CacheThumbNailFolder + info.model.Guid))
                {
                    ChangeImage.Invoke(ShareData.CacheThumbNailFolder + info.model.Guid, IsGif);
                    HasLcd = Visibility.Visible;
                }
                else
                {
                    BkgImageVisible = Visibility.Visible;
                    ShadowVisibility = Visibility.Collapsed;
                }
            }

            // Reapplies a rotation carried in DisplayInfo and sets index one past it, so the next
            // rotate click continues from there; with RotationIndex 3, index becomes 4 and the
            // next click wraps to (Rotation)0.
            if (info.RotationIndex != 0 && RotateAction != null)
            {
                RotateAction.Invoke((Rotation)info.RotationIndex);
                index = info.RotationIndex +1;
            }

            LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN, GetType().Name, "Show");
        }

        #endregion
        

        /// <summary>
        /// Next rotation step to apply; starts at 1 and is reset by Show.
        /// </summary>
        int index = 1;

        /// <summary>
        /// Applies index modulo 4 and then advances it, so from the start successive clicks apply
        /// (Rotation)1, 2, 3, 0, 1 and so on. The counter advances and the message is sent even
        /// when RotateAction has no subscriber.
        /// </summary>
        private void ImageRotate()
        {
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN, GetType().Name, "ImageRotate", Pairing.PairedWith("RotateIndex",index.ToString()));
            index = index % 4;
            if (RotateAction != null)
            {
                RotateAction.Invoke((Rotation)index);
            }
            index++;
            Messenger.Instance().Notify("CallAblumDetailRotation");
            LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.CLIENTLOG_GALLERY_MODULE_MOREPHOTO_FULLSCREEN, GetType().Name, "ImageRotate");

        }

        /// <summary>
        /// Toggles the info popup; opening it also forces IsVisibility to Visible, while closing
        /// leaves IsVisibility as it is. The log reads _selectedalbumitem, which Show sets.
        /// </summary>
        private void ImageShowInfo()
        {
            IsOpenPopup = !IsOpenPopup;
            if (IsOpenPopup)
            {
                IsVisibility = Visibility.Visible;
            }
            BiLogManager.Instance.OperateLog(UpLogType.GALLERY_CLICK_FULL_IMAGE_INFO, null, null);
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.PICTURE_DETAIL, OperateType.CLOSE, new Dictionary<string, object>()
            {
                { "id",_selectedalbumitem.UniqueId},
                { "total",AppManager.Instance.Gallery.GetOriginalSource().Count}
            });
        }


        /// <summary>
        /// Stores nothing itself; it flips the bound flag and sends a notification.
        /// </summary>
        private void ImageCollection()
        {
            IsFavorite = !IsFavorite;
            Messenger.Instance().Notify("AblumDetailFullScreenCollection");
        }

        /// <summary>
        /// Start value far in the past so the first Play click always passes the 500 ms check.
        /// </summary>
        DateTime lastClickTime = DateTime.Parse("1900-01-01");
        double spanTime = 500;

        /// <summary>
        /// lastClickTime is updated before the check, so every click, ignored ones included,
        /// restarts the window. Clicks at 0, 300 and 600 ms play only at 0, because each later
        /// click follows the previous one by under 500 ms.
        /// </summary>
        private void Play()
        {
            TimeSpan span = DateTime.Now.Subtract(lastClickTime);
            lastClickTime = DateTime.Now;
            if (span.TotalMilliseconds < spanTime)
            {
                LogHelper.WriteTraceLog("timespan not over");
                return;
            }
            Messenger.Instance().Notify("AblumDetailFullScreenPlayVideo", true);
            BiLogManager.Instance.OperateLog(UpLogType.GALLERY_CLICK_VIDEO_PLAY, null, null);
        }

        /// <summary>
        /// Navigation only sends a message; currentFileId is not changed here.
        /// </summary>
        private void ImageToRight()
        {
            Messenger.Instance().Notify("AblumDetailFullScreenCallToRight", true);
        }

        private void ImageToLeft()
        {
            Messenger.Instance().Notify("AblumDetailFullScreenCallToLeft", true);
        }
        
        /// <summary>
        /// The collapsed check turns repeated closes into no-ops, so notifications and logs are not
        /// duplicated. Closing sets the shared flags so the album detail is marked visible and the
        /// full screen is not. The page-switch log needs a selected item.
        /// </summary>
        private void CloseWindow()
        {
            if (Visibility == Visibility.Collapsed)
            {
                return;
            }
            Visibility = Visibility.Collapsed;
            ShareData.isAlbumFullScreenVisibility = false;
            ShareData.isAlbumDetailVisibility = true;

            Messenger.Instance().Notify("AblumDetailFullScreenClose");
            BiLogManager.Instance.OperateLog(UpLogType.GALLERY_FULL_CLOSE, null, null);

            if(SelectedAlbumItem != null)
            {
                OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.PICTURE_DETAIL, OperateType.CLOSE,OperateSwitchPageEventType.GALLERY_DETAIL.ToString(),1,OperationLogManger.GetExtend(
                   new KeyValuePair<string, object>("id", SelectedAlbumItem.UniqueId)),0,OprTypeDelayedFlag.NOT_DELAY);
            }
        }

        /// <summary>
        /// Logs the ESC variant of the page switch, then closes through CloseCommand, which runs
        /// CloseWindow and its own logs; does nothing while hidden.
        /// </summary>
        public void EscFullScreen()
        {
            if (Visibility == Visibility.Visible)
            {
                OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.PICTURE_DETAIL, OperateType.ESC,OperateSwitchPageEventType.GALLERY_DETAIL.ToString(), 1, null, 0,OprTypeDelayedFlag.DELAY);
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// Passes the playing state straight to the view through VideoPlayingChange.
        /// </summary>
        public void IsVideoPlaying(bool isPlaying)
        {
            VideoPlayingChange?.Invoke(isPlaying);
        }

        /// <summary>
        /// Public close entry; its check repeats the one inside CloseWindow.
        /// </summary>
        public void CloseFullScreen()
        {
            if (Visibility == Visibility.Collapsed)
            {
                return;
            }
            CloseWindow();
        }
    }
}
