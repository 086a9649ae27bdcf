/*
 * Code-behind for the gallery user control. It wires a GalleryViewModel to the album list and
 * photo views, answers the view model's requests for dialogs and focus, and turns file-dialog
 * picks and drag-and-drop into local gallery records that are queued for upload sync. Uploads from
 * the file dialog, the album picker and both drop handlers all end in AddToLocal. AddToLocal
 * checks each file in parallel, builds GalleryFile rows, writes them to SQLite, refreshes the
 * gallery, starts a DeviceFilesUpload sync and lists any failed files. Drag state lives in fields
 * shared by the DragEnter, DragOver, Drop and DragLeave handlers: a cached data object, a
 * thumbnail adorner and the album currently highlighted as the drop target.
 */
namespace SyreBex.Gallery
{
    using Common;
    using SyreBex.Common;
    using SyreBex.Common.Enum;
    using SyreBex.Common.Mvvm;
    using SyreBex.Controls;
    using SyreBex.Gallery.Common;
    using SyreBex.Gallery.Model;
    using SyreBex.Gallery.ViewModel;
    using SyreBex.Global;
    using SyreBex.Model.SqlTable.Gallery;
    using SyreBex.Service;
    using SyreBex.Service.OperationLog;
    using SyreBex.Service.Sync;
    using SyreBex.Service.UpDownLoad;
    using SyreBex.Utils;
    using SyreBex.Utils.Helpers;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Image = System.Windows.Controls.Image;
    using Point = System.Windows.Point;

    /// <summary>
    /// Gallery.xaml 的交互逻辑
    /// </summary>
    public partial class Gallery : UserControl
    {
        #region field

        /// <summary>
        /// Zero-sized, collapsed placeholder image. GalleryWindowIndex_DragEnter adds it to
        /// gridAlbumList as the element the DragDropAdorner is attached to, and RemoveAdornerLayer
        /// takes it out again, so it is in the grid only while an external drag is over the window.
        /// </summary>
        private Image uIElement = new Image()
        {
            Height = 0,
            Width = 0,
            Visibility = Visibility.Collapsed
        };

        /// <summary>
        /// VIEW MODEL
        /// </summary>
        public GalleryViewModel _viewModel;

        /// <summary>
        /// 同步模式
        /// </summary>
        private SyncMode _syncMode;
        /// <summary>
        /// Adorner layer of gridAlbumList while a drag preview is shown.
        /// GalleryWindowIndex_DragEnter sets it to null first and assigns it only once the preview
        /// is built, so GalleryWindowIndex_DragOver and RemoveAdornerLayer skip it when no preview
        /// exists.
        /// </summary>
        private AdornerLayer _AdornerLayer;
        /// <summary>
        /// Preview adorner built in GalleryWindowIndex_DragEnter from the first dragged file's
        /// thumbnail and the file count; RemoveAdornerLayer detaches it.
        /// </summary>
        private DragDropAdorner adorner;
        /// <summary>
        /// Album under the pointer during a drag. lstBoxAlbum_DragOver sets it from a hit test,
        /// InitDragAlbumItemActiveStatus clears its highlight flags, and lstBoxAlbum_Drop uses it
        /// as the upload target for dropped files.
        /// </summary>
        private GalleryAlbum dropGalleryAlbum;

        /// <summary>
        /// 临时验证列表及背景
        /// </summary>
        private Point currentItem;

        /// <summary>
        /// 临时外部拖拽数据
        /// </summary>
        private IDataObject dragDataTemple;
        /// <summary>
        /// File paths read from dragDataTemple. They are re-read only when a new data object
        /// arrives, so repeated DragEnter events within one drag reuse the same array.
        /// </summary>
        private String[] dragFilesTemple;

        /// <summary>
        /// Native GDI call used to free the HBITMAP that Bitmap.GetHbitmap creates; the managed
        /// Bitmap does not own that handle, so each one must be released explicitly.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        #endregion field

        #region property

        #endregion property

        #region public

        /// <summary>
        /// Initializes a new instance of the <see cref="Gallery" /> class.
        /// </summary>
        /// <param name="syncMode">同步模式</param>
        public Gallery(SyncMode syncMode)
        {
            // InitializeComponent must run first, because the subscriptions below use named
            // elements from the XAML (galleryControl, lstBoxAlbum).
            this.InitializeComponent();
            // One view model per control. It is published on AppManager, so other modules and
            // AddToLocal reach the same instance through AppManager.Instance.GalleryAlbums.
            this._viewModel = new GalleryViewModel();
            AppManager.Instance.GalleryAlbums = _viewModel;
            // The view model raises plain actions instead of touching UI, and each handler below
            // turns one of them into a dialog, a focus change or an upload.
            this._viewModel.CreateErrorAction += _viewModel_CreateErrorAction;
            this._viewModel.AddMoveAlbumAction += _viewModel_AddMoveAlbumAction;
            this._viewModel.ShowTwiceCommiteWindowAction += _viewModel_ShowTwiceCommiteWindowAction;
            this._viewModel.GalleryUploadAction += _viewModel_GalleryUploadAction;
            this._viewModel.ShowSelectAlbumsWindowAction += _viewModel_ShowSelectAlbumsWindowAction;
            this._viewModel.OpenGalleryMoveDialogAction += _viewModel_OpenGalleryMoveDialogAction;
            this._viewModel.ListBoxFocusAction += _viewModel_ListBoxFocusAction;
            this.galleryControl.InitAlbumListHighlightBack += this.GalleryControl_InitAlbumListHighlightBack;

            // Lets other modules refresh the remaining-days notice by sending
            // "ChangeGalleryEnableInfo" through the shared messenger.
            SyreBex.Common.Mvvm.Messenger.Instance().Register("ChangeGalleryEnableInfo", this.ChangeGalleryEnableInfo);
            this.DataContext = this._viewModel;
            this._syncMode = syncMode;
            // InitAlbums is async void, so the constructor does not wait for it. Control comes
            // back here at its first await that does not finish synchronously, and the default
            // selection below sees AlbumInfoList as it stands at that moment.
            this.InitAlbums();
            // Selects the Pictures system album by default. FirstOrDefault leaves SelectedAlbum
            // null if no album with that id is loaded yet.
            this._viewModel.SelectedAlbum = this._viewModel.AlbumInfoList.FirstOrDefault(t => t.AlbumId.Equals(DefaultSystemAlbumType.Pictures.ToString()));
            // Registered so upload paths can reset the toolbar colours by notifying
            // "InitializeButtonStatusCommand", as UploadPhotos and _viewModel_GalleryUploadAction
            // do.
            Messenger.Instance().Register("InitializeButtonStatusCommand", InitializeButtonStatus);
        }

        /// <summary>
        /// 修改图片大小提示
        /// </summary>
        private void ChangeGalleryEnableInfo()
        {
            // Fills the resource's format placeholder with ShareData.AlbumRemainDay. For example,
            // a value of 7 is inserted as "7" wherever the localized text has {0}.
            this._viewModel.GalleryEnableInfo = string.Format(Application.Current.FindResource("Gallery_EnableInfo") as string, ShareData.AlbumRemainDay.ToString());
        }

        /// <summary>
        /// 初始化工具栏按钮颜色
        /// </summary>
        private void InitializeButtonStatus()
        {
            // All five toolbar icon fills are reset to the same normal brush. This clears any
            // hover or pressed colour left after a dialog closes or an upload is declined.
            _viewModel.DeletePathFill = Application.Current.FindResource("BaseWindowButtonNormalBrush") as SolidColorBrush;
            _viewModel.MovePathFill = Application.Current.FindResource("BaseWindowButtonNormalBrush") as SolidColorBrush;
            _viewModel.UploadPathFill = Application.Current.FindResource("BaseWindowButtonNormalBrush") as SolidColorBrush;
            _viewModel.DownloadPathFill = Application.Current.FindResource("BaseWindowButtonNormalBrush") as SolidColorBrush;
            _viewModel.RecyclePathFill = Application.Current.FindResource("BaseWindowButtonNormalBrush") as SolidColorBrush;
        }

        /// <summary>
        /// 列表获得焦点
        /// </summary>
        /// <param name="module"></param>
        private void _viewModel_ListBoxFocusAction(string module)
        {
            // Only the exact string "gallery" focuses the album list; any other module value,
            // including null, focuses the photo list inside galleryControl.
            if (module == "gallery")
            {
                this.lstBoxAlbum.Focus();
            }
            else
            {
                this.galleryControl.listB.Focus();
            }
        }

        /// <summary>
        /// 打开图库->移动图片 对话框事件
        /// </summary>
        private void _viewModel_OpenGalleryMoveDialogAction()
        {
            // The dialog gets a copy of AlbumMoveInfoList made by ToList, so changes to the view
            // model's list while the dialog is open do not reach the dialog.
            SelectPhotoAlbumWindow dialog = new SelectPhotoAlbumWindow(this._viewModel.AlbumMoveInfoList.ToList(),this.FindResource("GalleryWindowLeft_MoveTo") as string,false);
            dialog._viewModel.IsGalleryMoveOperator = true;
            dialog.Owner = Application.Current.MainWindow;
            // ShowDialog blocks until the picker closes. Only a true result moves photos; false or
            // null counts as a cancelled move in the operation log.
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                GalleryAlbum selectAlbum = dialog._viewModel.SelectedAlbum;
                LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.ThumbnailMove, this.GetType().Name, nameof(_viewModel_OpenGalleryMoveDialogAction), "Move photo to AlbumId:" + dialog._viewModel.SelectedAlbum.AlbumId);
                BiLogManager.Instance.OperateLog(UpLogType.ThumbnailMove, new Dictionary<string, object> { { nameof(_viewModel_OpenGalleryMoveDialogAction), "Move photo to AlbumId:" + dialog._viewModel.SelectedAlbum.AlbumId } });
                // The move itself is left to the view model, which receives the chosen album
                // object rather than only its id.
                this._viewModel.MenuGalleryMove(selectAlbum);
            }
            else
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.OperateBisic_Cancel, OperateType.Move, 1);
            }
        }

        /// <summary>
        /// 图库上传
        /// </summary>
        private async void _viewModel_GalleryUploadAction(string albumId)
        {
            // A non-zero ShareData.AlbumsStatus blocks every upload here with an information box,
            // before any free-space check.
            if (ShareData.AlbumsStatus != 0)
            {
                MessageBoxHelper.MessageNone(this, this.FindResource("Gallery_EnableUploadInfo") as string, this.FindResource("Button_Confirm") as string, "", Visibility.Collapsed);
            }
            else
            {
                // HasEnoughSpace is awaited before any dialog opens. If space is short, the
                // toolbar colours are reset instead, so no button stays highlighted.
                if (await AppManager.Instance.App.HasEnoughSpace())
                {
                    // An empty album id, or one of the system albums that cannot take uploads,
                    // means the user must pick a target album after choosing files, so
                    // UploadPhotos runs without an id. That path needs AlbumMoveInfoList for the
                    // picker, hence the null check below.
                    if (string.IsNullOrEmpty(albumId) || SyreBex.Common.GlobalConstDescription.CANNOTUPLOADSYSTEMALBUMIDS.Contains(albumId))
                    {
                        //deal with gallery SystemAlbum upload
                        if (this._viewModel.AlbumMoveInfoList == null)//null pointer check
                        {
                            PopupDialogHelper.MessageError(this, this.FindResource("Error_GetAlbums") as string);
                        }
                        else
                        {
                            this.UploadPhotos();
                        }
                    }
                    else
                    {//album id already exist, upload to the album while click upload photo button of each album
                        // A normal album id uploads straight into that album with no picker.
                        this.UploadPhotos(albumId);
                    }
                }
                else
                {
                    Messenger.Instance().Notify("InitializeButtonStatusCommand");
                }
            }
        }

        /// <summary>
        /// 弹出选择相册
        /// </summary>
        /// <param name="fileList"></param>
        public async void SelectAlbumsWindowUpload(List<string> fileList = null)
        {
            // Called after files are chosen (with fileList) or directly from the toolbar
            // (without). The third constructor argument is true here and false in the move dialog.
            SelectPhotoAlbumWindow dialog = new SelectPhotoAlbumWindow(this._viewModel.AlbumMoveInfoList.ToList(), this.FindResource("SelectPhotoAlbumWindow_Title") as string, true);
            dialog.Owner = Application.Current.MainWindow;
            bool? result = dialog.ShowDialog();

            // The upload only runs when the dialog returns true, fileList holds at least one path
            // and an album was picked; otherwise the method ends after the dialog closes.
            if (result == true && fileList != null && fileList.Count > 0 && dialog._viewModel.SelectedAlbum != null)
            {
                LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.ThumbnailUploadAll, this.GetType().Name, "SelectAlbumsWindowUpload", "Upload photo to AlbumId: " + dialog._viewModel.SelectedAlbum.AlbumId);
                BiLogManager.Instance.OperateLog(UpLogType.ThumbnailUploadAll, new Dictionary<string, object> { { "SelectAlbumsWindowUpload", "Upload photo to AlbumId: " + dialog._viewModel.SelectedAlbum.AlbumId } });
                // The target album is selected first, so its photos are on screen while AddToLocal
                // imports into it.
                this._viewModel.ChangeSelectAlbum(dialog._viewModel.SelectedAlbum.AlbumId);
                await this.AddToLocal(fileList, dialog._viewModel.SelectedAlbum.AlbumId);
            }
        }

        /// <summary>
        /// 显示 选择相册对话框
        /// </summary>
        private async void _viewModel_ShowSelectAlbumsWindowAction()
        {
            // The album picker opens only when there is enough space. It is opened without a file
            // list.
            if (await AppManager.Instance.App.HasEnoughSpace())
            {
                this.SelectAlbumsWindowUpload();
            }
        }

        /// <summary>
        /// 上传照片
        /// </summary>
        /// <param name="albumId"></param>
        public void UploadPhotos(string albumId = null)
        {
            // The try block covers only queuing the work on the dispatcher. The dialog and upload
            // run later inside the async lambda.
            try
            {
                // BeginInvoke queues the file dialog on the UI thread and returns at once. The
                // lambda is async so it can await AddToLocal after the dialog closes.
                this.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    // A WinForms OpenFileDialog is used and disposed by the using block after each
                    // run.
                    using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
                    {
                        dlg.Title = this.FindResource("OpenDialog") as string;
                        dlg.DefaultExt = "jpg";

                        // Both filter strings start with "|" so each can be appended directly
                        // after a label. Suppose the image list is {".jpg", ".png"} and the video
                        // list is {".mp4"}: imageFilter becomes "|*.jpg;*.png;" and videoFilter
                        // becomes "|*.mp4;".
                        string imageFilter = "|";
                        string videoFilter = "|";
                        foreach (string s in SyreBex.Common.GlobalConstDescription.UPLOADIMAGEFORMAT)
                        {
                            imageFilter += "*" + s + ";";
                        }

                        foreach (string s in SyreBex.Common.GlobalConstDescription.UPLOADVIDEOFORMAT)
                        {
                            videoFilter += "*" + s + ";";
                        }

                        // Remove(0, 1) drops the video string's leading "|" so the two patterns
                        // merge into one. With the example above, imageFilterAll is
                        // "|*.jpg;*.png;*.mp4;", and the full Filter reads
                        // all-label|*.jpg;*.png;*.mp4;|image-label|*.jpg;*.png;|video-label|*.mp4;.
                        var imageFilterAll = imageFilter + videoFilter.Remove(0, 1);
                        dlg.Filter = this.FindResource("Upload_Notice_SelectAllPictureAndVideo") as string + imageFilterAll + "|" + this.FindResource("Upload_Notice_SelectPicture") + imageFilter + "|" + this.FindResource("Upload_Notice_SelectVideo") + videoFilter;
                        dlg.Multiselect = true;
                        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The limit is checked against the raw selection count. For example,
                            // with UploadMaxCount 500, picking 501 files shows the over-count
                            // message formatted as "500" and uploads nothing.
                            if (dlg.FileNames.Length > ShareData.PcclientProperties.UploadMaxCount)
                            {
                                MessageBoxHelper.MessageError(this, string.Format(this.FindResource("Upload_Warning_OverCount") as string, string.Format("{0:N0}", ShareData.PcclientProperties.UploadMaxCount)), this.FindResource("FullPrompt_Btn") as string, "");
                            }
                            else
                            {
                                LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.ThumbnailUploadAll, this.GetType().Name, nameof(UploadPhotos), Pairing.PairedWith("FileCount", dlg.FileNames.Count()), Pairing.PairedWith("AlbumId", albumId));
                                BiLogManager.Instance.OperateLog(UpLogType.ThumbnailUploadAll, new Dictionary<string, object> { { this.GetType().Name, Pairing.PairedWith("FileCount", dlg.FileNames.Count()) }, { nameof(UploadPhotos), Pairing.PairedWith("AlbumId", albumId) } });
                                // Logs a successful pick (flag 1) with the picked count and the
                                // current gallery total from GetOriginalSource.
                                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UpLoad, OperateType.ShortCutKey, 1, SyreBex.Service.OperationLog.OperationLogManger.GetExtend(new KeyValuePair<string, object>[] { Pairing.PairedWith("num", dlg.FileNames.Count()), Pairing.PairedWith("total", AppManager.Instance.Gallery.GetOriginalSource().Count) }));
                                // With an album id the files go straight to AddToLocal. Without
                                // one the album picker opens with the chosen paths and continues
                                // the upload from there.
                                if (!string.IsNullOrEmpty(albumId))
                                {
                                    await AddToLocal(dlg.FileNames.ToList(), albumId);
                                }
                                else
                                {
                                    this.SelectAlbumsWindowUpload(dlg.FileNames.ToList());
                                }
                            }
                        }
                        else
                        {
                            // A cancelled dialog is logged with flag 0; FileNames is then empty,
                            // so "num" is 0.
                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UpLoad, OperateType.ShortCutKey, 0, SyreBex.Service.OperationLog.OperationLogManger.GetExtend(new KeyValuePair<string, object>[] { Pairing.PairedWith("num", dlg.FileNames.Count()), Pairing.PairedWith("total", AppManager.Instance.Gallery.GetOriginalSource().Count) }));
                            // Cancel select
                        }

                        // Reached on both OK and cancel, so the toolbar colours are reset however
                        // the dialog ended.
                        Messenger.Instance().Notify("InitializeButtonStatusCommand");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.ThumbnailUploadAll, new Dictionary<string, object> { { nameof(UploadPhotos), ex.Message } });
            }
        }

        /// <summary>
        /// 添加至本地数据库，并触发上传同步
        /// </summary>
        /// <param name="names"></param>
        /// <param name="albumId"></param>
        private async Task AddToLocal(List<string> names, string albumId)
        {
            // A null list returns at once, before the waiting window is opened.
            if (names == null)
            {
                return;
            }

            // Removes any path containing ".lnk" anywhere, in place, so the caller's list is
            // changed too. The i-- keeps the index on the element that slid into the freed slot.
            // For ["a.lnk", "b.lnk", "c.jpg"]: a.lnk is removed at i=0, i goes to -1 and then back
            // to 0, b.lnk is removed, and c.jpg stays.
            for (int i = 0; i < names.Count; i++)
            {
                if (names[i].Contains(".lnk"))
                {
                    names.Remove(names[i]);
                    i--;
                }
            }

            // The waiting window is sized to the remaining count. Each item's finally calls
            // SetRemainingCount once, so progress advances once per file whatever its outcome.
            AppManager.Instance.App.OpenWaitingWindow(names.Count, this.FindResource("GalleryLoading_Import") as string);
            // The whole import runs on a pool thread so hashing, image decoding and database work
            // stay off the UI thread. UI work inside it goes through DispatcherHelper.
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    // Concurrent because the PLINQ query below adds to it from many threads.
                    // TryAdd keeps only the first reason recorded for a path.
                    ConcurrentDictionary<string, TaskException> failedFiles = new ConcurrentDictionary<string, TaskException>();
                    // Each path goes through an immediately invoked lambda on a PLINQ worker. The
                    // lambda returns a GalleryFile, or null with a reason in failedFiles, and
                    // nulls are filtered out. Without AsOrdered, needAddFiles need not follow the
                    // order of names.
                    List<GalleryFile> needAddFiles = (from item in names.AsParallel()
                                                      select
                                                      ((Func<GalleryFile>)(() =>
                                                      {
                                                          try
                                                          {
                                                              // A file deleted since it was picked is recorded as
                                                              // no longer existing and skipped.
                                                              if (!System.IO.File.Exists(item))
                                                              {
                                                                  failedFiles.TryAdd(item, TaskException.UploadFileNoLongerExists);
                                                                  return null;
                                                              }

                                                              FileInfo file = new FileInfo(item);
                                                              string fileName = file.Name;
                                                              string extension = file.Extension;

                                                              // Extension checks are case-insensitive through
                                                              // ToLower. An unsupported .lnk is skipped silently;
                                                              // any other unsupported extension is reported as an
                                                              // unsupported format.
                                                              if (!SyreBex.Common.GlobalConstDescription.UPLOADIMAGEFORMAT.Contains(extension.ToLower()) && !SyreBex.Common.GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(extension.ToLower()))
                                                              {
                                                                  if (extension.ToLower() != ".lnk")
                                                                  {
                                                                      failedFiles.TryAdd(item, TaskException.UploadNotSupportFormat);
                                                                  }
                                                                  return null;
                                                              }

                                                              // One new GUID serves as both UniqueId and Guid of
                                                              // the record.
                                                              string uniqueId = Guid.NewGuid().ToString();
                                                              string fileHash;
                                                              long fileSize;
                                                              // An empty hash from the MD5 helper is treated like
                                                              // a vanished file. fileSize is filled but the record
                                                              // takes its size from FileInfo.Length.
                                                              fileHash = FileHelper.GetFileMd5(item, out fileSize);
                                                              if (string.IsNullOrEmpty(fileHash))
                                                              {
                                                                  failedFiles.TryAdd(item, TaskException.UploadFileNoLongerExists);
                                                                  return null;
                                                              }

                                                              // Hyphens are stripped and the text lowercased so
                                                              // the hash is compared and stored in one form; for
                                                              // example "AB-CD-EF" becomes "abcdef".
                                                              string hashResult = fileHash.Replace("-", string.Empty).ToLower();

                                                              // The file's last-write time, as a long, becomes the
                                                              // "first_update_time" entry in the Expand JSON.
                                                              string firsttime = TimeHelper.ConvertDateTimeToLong(file.LastWriteTime).ToString();

                                                              GalleryFile sameName;
                                                              bool isSameName = AppManager.Instance.Gallery.ExistSameName(albumId, fileName, null, out sameName);
                                                              // A file whose name already exists in the album is
                                                              // never imported. It is reported as a duplicate only
                                                              // when the stored hash differs; a same-name,
                                                              // same-hash file is skipped without a message.
                                                              if (isSameName && sameName != null && !hashResult.Equals(sameName.Hash))
                                                              {
                                                                  failedFiles.TryAdd(item, TaskException.UploadDuplicateFile);
                                                              }

                                                              if (isSameName)
                                                              {
                                                                  return null;
                                                              }

                                                              // The stream is opened only to reject empty files
                                                              // and read the first two bytes. The using blocks
                                                              // close it before any Bitmap or thumbnail call opens
                                                              // the file again.
                                                              using (FileStream viewStream = new FileStream(item, FileMode.Open, FileAccess.Read))
                                                              {
                                                                  if (viewStream.Length <= 0L)
                                                                  {
                                                                      failedFiles.TryAdd(item, TaskException.UploadFileLength);
                                                                      return null;
                                                                  }

                                                                  using (BinaryReader bReader = new BinaryReader(viewStream))
                                                                  {
                                                                      // Each of the first two bytes is written as a
                                                                      // decimal number and the two are joined; for example
                                                                      // bytes 18 and 52 give "1852". The result must match
                                                                      // one of the four fixed signatures, unless the
                                                                      // extension is .heic or a video format, which skip
                                                                      // the check.
                                                                      string fileclass = string.Empty;
                                                                      fileclass = bReader.ReadByte().ToString();
                                                                      fileclass += bReader.ReadByte().ToString();
                                                                      if (!"255216".Equals(fileclass) && !"7173".Equals(fileclass) && !"6677".Equals(fileclass) && !"13780".Equals(fileclass) && !".heic".Equals(extension.ToLower()) && !SyreBex.Common.GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(extension.ToLower()))
                                                                      {
                                                                          failedFiles.TryAdd(item, TaskException.UploadNotSupportFormat);
                                                                          return null;
                                                                      }
                                                                  }
                                                              }

                                                              // Expand starts with the first-update time;
                                                              // resolution and rotate entries are added below, and
                                                              // the dictionary is serialized to JSON for the
                                                              // record.
                                                              Dictionary<string, string> expandDict = new Dictionary<string, string>
                                                            {
                                                                { "first_update_time", firsttime }
                                                            };

                                                              // Images are opened with GDI+ to read their
                                                              // dimensions. A failure here is not fatal by itself;
                                                              // it only switches to the shell thumbnail test
                                                              // below.
                                                              if (SyreBex.Common.GlobalConstDescription.UPLOADIMAGEFORMAT.Contains(extension.ToLower()))
                                                              {
                                                                  bool isBimapCanGetWidthHeight = false;
                                                                  //添加分辨率，加载图片会占用内存，需要在Dispose调用之后才能删除文件
                                                                  try
                                                                  {
                                                                      Bitmap bitmap = new Bitmap(item);
                                                                      if (bitmap.PhysicalDimension.Width > 0)
                                                                      {
                                                                          if (bitmap.PhysicalDimension.Height > 0)
                                                                          {
                                                                              // PhysicalDimension is a float size, so the
                                                                              // resolution text may carry decimals, e.g. "4000 x
                                                                              // 3000". It is added only when both sides are
                                                                              // positive.
                                                                              string resolution = bitmap.PhysicalDimension.Width.ToString() + " x " + bitmap.PhysicalDimension.Height.ToString();
                                                                              expandDict.Add("resolution", resolution);
                                                                          }
                                                                      }

                                                                      bitmap.Dispose();
                                                                      isBimapCanGetWidthHeight = true;
                                                                  }
                                                                  catch (Exception ex)
                                                                  {
                                                                      LogHelper.WriteTraceLog("get resolution failed:" + ex.ToString());
                                                                  }

                                                                  // When GDI+ cannot decode the image, a 1920×1920
                                                                  // shell thumbnail is requested only as a readability
                                                                  // test and disposed straight away. A null result
                                                                  // rejects the file, with a HEIC-specific reason for
                                                                  // .heic files.
                                                                  if (!isBimapCanGetWidthHeight)
                                                                  {
                                                                      Bitmap img = null;
                                                                      try
                                                                      {
                                                                          img = SyreBex.Service.UpDownLoad.WindowsThumbnailProvider.GetThumbnail(item, 1920, 1920, SyreBex.Service.UpDownLoad.ThumbnailOptions.ScaleUp);
                                                                          if (img != null)
                                                                          {
                                                                              img.Dispose();
                                                                          }
                                                                      }
                                                                      catch (Exception ecx)
                                                                      {
                                                                          LogHelper.WriteErrorLog(ecx.Message);
                                                                      }

                                                                      if (img == null)
                                                                      {
                                                                          if (".heic".Equals(extension.ToLower()))
                                                                          {
                                                                              failedFiles.TryAdd(item, TaskException.UploadHeicNoneThumbnail);
                                                                          }
                                                                          else
                                                                          {
                                                                              failedFiles.TryAdd(item, TaskException.UploadNoneThumbnail);
                                                                          }

                                                                          return null;
                                                                      }
                                                                  }
                                                              }

                                                              // EXIF is read for every accepted file. It supplies
                                                              // the creation time used by CreateTime and
                                                              // FirstUpdateTime and the rotate value stored in
                                                              // Expand.
                                                              var exif = CloudPhotoUpLoadHelper.GetExifInstance(item);
                                                              long createTime = CloudPhotoUpLoadHelper.GetCreateTime(item, exif);
                                                              string rotate = CloudPhotoUpLoadHelper.GetRotateAngle(exif);
                                                              expandDict.Add("rotate", rotate);

                                                              // Videos must pass CheckVideo; its "W x H" text
                                                              // becomes the resolution entry. A rejected video
                                                              // counts as a file that cannot be opened.
                                                              if (SyreBex.Common.GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(extension.ToLower()))
                                                              {
                                                                  string pixl = string.Empty; ;
                                                                  if (!this.CheckVideo(item, out pixl))
                                                                  {
                                                                      failedFiles.TryAdd(item, TaskException.UploadFileCanNotOpen);
                                                                      return null;
                                                                  }

                                                                  // The record built next is marked IsLocalUpload with
                                                                  // GalleryState.Thumbnail and LocalPath set, and
                                                                  // FileType and SavedFileType are chosen by
                                                                  // video-extension membership.
                                                                  expandDict.Add("resolution", pixl);
                                                              }

                                                              // json string
                                                              return new GalleryFile()
                                                              {
                                                                  AlbumId = albumId,
                                                                  ServerAlbumId = albumId, // 这里可能会有一些问题
                                                                  Hash = hashResult,
                                                                  FileName = fileName,
                                                                  Size = file.Length,
                                                                  UniqueId = uniqueId,
                                                                  Guid = uniqueId,
                                                                  FileType = SyreBex.Common.GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(extension.ToLower()) ? FileType.Video : FileType.Image,
                                                                  SavedFileType = SyreBex.Common.GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(extension.ToLower()) ? FileType.Video : FileType.Image,
                                                                  CreateTime = createTime,
                                                                  LocalPath = item,
                                                                  GalleryState = GalleryState.Thumbnail,
                                                                  IsLocalUpload = true,
                                                                  LocalUploadTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now),
                                                                  Expand = JsonConvert.SerializeObject(expandDict),
                                                                  FirstUpdateTime = ConvertHelper.GetFirstUpdateTime(expandDict, createTime)
                                                              };
                                                          }
                                                          catch (IOException)
                                                          {
                                                              // An IOException anywhere above, such as a locked
                                                              // file, is recorded as a file that cannot be opened;
                                                              // any other exception is recorded with the HEIC
                                                              // thumbnail reason and logged.
                                                              failedFiles.TryAdd(item, TaskException.UploadFileCanNotOpen);
                                                              return null;
                                                          }
                                                          catch (Exception exception)
                                                          {
                                                              failedFiles.TryAdd(item, TaskException.UploadHeicNoneThumbnail);
                                                              LogHelper.WriteErrorLog(exception.Message);
                                                              BiLogManager.Instance.OperateLog(UpLogType.ThumbnailUploadAll, new Dictionary<string, object> { { nameof(AddToLocal), exception.Message } });
                                                              return null;
                                                          }
                                                          finally
                                                          {
                                                              // Runs for every item, whether it was accepted,
                                                              // skipped or failed, so the waiting window's counter
                                                              // matches names.Count.
                                                              AppManager.Instance.App.SetRemainingCount();
                                                          }
                                                      }))() into x
                                                      where x != null
                                                      select x).ToList();
                    // The album is checked again after the slow per-file work, because a sync may
                    // have removed it meanwhile. The question box is shown synchronously on the UI
                    // thread, since this code runs on a pool thread.
                    if (needAddFiles.Count > 0)
                    {
                        if (!this._viewModel.AlbumInfoList.Any(x => x.AlbumId == albumId))
                        {
                            LogHelper.WriteTraceLog("Gallery Files Upload,Album is Delete By Sync");
                            MessageBoxResult result = MessageBoxResult.Cancel;
                            DispatcherHelper.RunSync(new Action(() =>
                            {
                                result = SyreBex.Controls.MessageBoxHelper.Show(this, this.FindResource("GalleryUpload_AlbumNotExist") as string, Application.Current.FindResource("Prompt_Title").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.None, this.FindResource("GalleryUpload_AlbumNotExistCancel") as string, this.FindResource("GalleryUpload_AlbumNotExistContinue") as string, Visibility.Visible, Visibility.Collapsed);
                            }));
                            // Any result other than OK recreates the album from the first new file
                            // and carries on. OK returns without inserting anything, and the outer
                            // finally still closes the waiting window.
                            if (MessageBoxResult.OK != result)
                            {
                                LogHelper.WriteTraceLog("Create Album,Continue Upload");
                                AppManager.Instance.GalleryAlbums.RefreshAlbumList(AlbumOperateType.CreateAlbum, NotifyCollectionChangedAction.Add, needAddFiles[0], albumId);
                            }
                            else
                            {
                                LogHelper.WriteTraceLog("Not Create Album,Cancel Upload");
                                return;
                            }
                        }

                        // INSERT OR REPLACE overwrites a row whose key already exists instead of
                        // failing. Each parameter is bound from the GalleryFile property of the
                        // same name for every item in needAddFiles, inside the shared
                        // GalleryFileTrans transaction object.
                        string sql = @"INSERT OR REPLACE INTO GalleryFile (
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
                                            );";
                        // The insert is not awaited; execution moves on to the gallery refresh and
                        // sync start right after queuing it.
                        SQLiteDBHelper.Instance.FastExecuteListAsync(sql, needAddFiles, SaveManager.Instance.GalleryFileTrans);
                    }

                    // The refresh runs even when no file was accepted, with an empty list.
                    AppManager.Instance.Gallery.RefreshGallery(needAddFiles);

                    // If an upload run is already in progress, the new files are also handed to it
                    // directly.
                    if (SyncUploadFiles.Instance.UploadStatus)
                    {
                        SyncUploadFiles.Instance.AddUploadFiles(needAddFiles);
                    }

                    if (needAddFiles.Count > 0)
                    {
                        LogHelper.WriteTraceLog("BeginFilesUploadSync");
                        BiLogManager.Instance.OperateLog(UpLogType.ThumbnailUploadAll, new Dictionary<string, object> { { nameof(AddToLocal), "BeginFilesUploadSync" } });
                        // A DeviceFilesUpload sync is started only when at least one new record
                        // was created.
                        SyncHelper.Sync(SyncType.DeviceFilesUpload);
                    }

                    // Failures are listed only after the valid files are saved and synced, so one
                    // bad file never blocks the others.
                    if (failedFiles != null && failedFiles.Count > 0)
                    {
                        List<ExceptionModel> exceptionModels = new List<ExceptionModel>();
                        try
                        {
                            LogHelper.WriteTraceLog("OpenUploadErrorDialog");
                            BiLogManager.Instance.OperateLog(UpLogType.ThumbnailUploadAll, new Dictionary<string, object> { { nameof(AddToLocal), "OpenUploadErrorDialog" } });
                            // Each failure reason is shown through a resource named "Error_" plus
                            // the enum name; for example UploadFileLength looks up
                            // "Error_UploadFileLength".
                            foreach (var key in failedFiles.Keys)
                            {
                                exceptionModels.Add(new ExceptionModel()
                                {
                                    FileName = key,
                                    Reason = this.FindResource($"Error_{failedFiles[key]}") as string,
                                });
                            }

                            // The waiting window is closed before the list dialog is queued, so it
                            // does not sit on top of it; the finally below calls
                            // CloseWaitingWindow again.
                            AppManager.Instance.App.CloseWaitingWindow();
                            // RunAsync queues the modal list on the UI thread without blocking
                            // this task, so the import finishes while the dialog is still open.
                            DispatcherHelper.RunAsync(new Action(() =>
                            {
                                ExceptionListWindow _wd = new ExceptionListWindow(exceptionModels);
                                _wd._viewModel.ExceptionListWindow_TitleMessage = this.FindResource("ExceptionListWindow_TitleMessage") as string;
                                _wd.Owner = Application.Current.MainWindow;
                                _wd.ShowDialog();
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex);
                            BiLogManager.Instance.OperateLog(UpLogType.ThumbnailUploadAll, new Dictionary<string, object> { { nameof(AddToLocal), ex.Message } });
                        }
                    }
                }
                catch (Exception exception)
                {
                    LogHelper.WriteErrorLog(exception);
                    BiLogManager.Instance.OperateLog(UpLogType.ThumbnailUploadAll, new Dictionary<string, object> { { nameof(AddToLocal), exception.Message } });
                }
                finally
                {
                    // Runs on every exit from the task, including the early return when the user
                    // declines to recreate a deleted album.
                    AppManager.Instance.App.CloseWaitingWindow();
                }
            });
        }

        /// <summary>
        /// 检查视频编码格式：HEVC及截断的视频不支持
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool CheckVideo(string path, out string pixl)
        {
            // pixl stays empty on every false return, so callers use it only after a true result.
            pixl = string.Empty;
            MediaInfo mediaTool = new MediaInfo();
            try
            {
                // Reading the library's info version is a load test. A "Unable to load" reply or
                // an empty string means the native MediaInfo library is unavailable, and the video
                // is rejected.
                string version = mediaTool.Option("Info_Version", "0.7.0.0;MediaInfoDLL_Example_CS;0.7.0.0");
                if (Equals("Unable to load MediaInfo library", version) || version.Length == 0)
                {
                    LogHelper.WriteTraceLog("Call MediaInfo.dll failed");
                    return false;
                }

                mediaTool.Open(path);
                // Only the first video stream (index 0) is checked for format, truncation and
                // size.
                string format = mediaTool.Get(StreamKind.Video, 0, "Format");
                string isTruncated = mediaTool.Get(StreamKind.Video, 0, "IsTruncated");
                string width = mediaTool.Get(StreamKind.Video, 0, "Width");
                string height = mediaTool.Get(StreamKind.Video, 0, "Height");
                // HEVC is rejected first. An empty format (no video stream found) or an
                // IsTruncated value of "YES" in any case is rejected next.
                if (string.Equals(format.ToUpper(), "HEVC"))
                {
                    LogHelper.WriteTraceLog("Not support HEVC");
                    return false;
                }
                else if (string.Empty == format || Equals(isTruncated.ToUpper(), "YES"))
                {
                    LogHelper.WriteTraceLog("Not support Truncated video");
                    return false;
                }

                // Width and height are joined in the same "W x H" form used for images, e.g. "1920
                // x 1080".
                pixl = width + " x " + height;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                return false;
            }
            finally
            {
                // The finally closes the MediaInfo handle on every path, including the early
                // load-failure return.
                mediaTool.Close();
            }
        }

        /// <summary>
        /// 二次确认删除窗体
        /// </summary>
        /// <param name="callBack"></param>
        private void _viewModel_ShowTwiceCommiteWindowAction(Action<bool?> callBack)
        {
            bool? actionCallBack;
            // Dispatcher.Invoke blocks the caller until the confirmation box closes, so the
            // callback runs on the UI thread before this method returns.
            this.Dispatcher.Invoke(new Action(() =>
            {
                MessageBoxResult result = SyreBex.Controls.MessageBoxHelper.MessageOKCancelRedButton(Application.Current.MainWindow, this.FindResource("Album_DeleteCommitNotice") as string, this.FindResource("Button_Delete") as string, this.FindResource("Button_Cancel") as string);
                // Only OK confirms the delete; Cancel and closing the box both pass false.
                if (result == MessageBoxResult.OK)
                {
                    actionCallBack = true;
                }
                else
                {
                    actionCallBack = false;
                }

                callBack.Invoke(actionCallBack);
            }));
        }

        /// <summary>
        /// 创建失败提示弹出框
        /// </summary>
        /// <param name="errorMessage"></param>
        private void _viewModel_CreateErrorAction(string errorMessage)
        {
            PopupDialogHelper.MessageError(Application.Current.MainWindow, errorMessage);
        }

        /// <summary>
        /// 文件夹添加输入框默认焦点
        /// </summary>
        private void _viewModel_AddMoveAlbumAction()
        {
            // Focuses the title editor so a new album name can be typed at once.
            this.txtAlbumTitle.Focus();
        }

        /// <summary>
        /// 初始化默认文件夹显示
        /// </summary>
        public async void InitAlbums()
        {
            // The inner control's view model is attached before album loading starts, so
            // GalleryViewModel.InitAlbums and InitGallery can use it.
            this._viewModel.GalleryUserControlViewModel = this.galleryControl.viewModel;
            await this._viewModel.InitAlbums();
            // The gallery download is started on a pool thread only after the albums finish
            // loading, so it never starts against an empty album list.
            await Task.Run(new Action(this.InitGallery));
        }

        /// <summary>
        /// 初始化图库
        /// </summary>
        private void InitGallery()
        {
            // The download, delete and operation buttons are disabled before the full download
            // starts; DownloadAllAction receives the sync mode given to the constructor.
            this._viewModel.DownloadIsEnabled = false;
            this._viewModel.DeleteIsEnabled = false;
            this._viewModel.OperateButtonIsEnabled = false;
            this._viewModel.GalleryUserControlViewModel.DownloadAllAction(this._syncMode);
        }
        #endregion public

        #region 清理资源

        /// <summary>
        /// Disposes the gallery usercontrol.
        /// </summary>
        public void DisposeGalleryUserControl()
        {
            // Event unsubscription and disposal of the inner control's view model both happen
            // here; nothing in this class calls it, so the owner must call it when the control is
            // dropped.
            this._viewModel.RemoveUpdateEvent();
            this.galleryControl.viewModel.Dispose();
        }
        #endregion 清理资源

        #region private

        /// <summary>
        /// 在拖拽区域移动则激活投放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstBoxAlbum_DragOver(object sender, DragEventArgs e)
        {
            // The popup position and the upload/move caption are updated on every DragOver, even
            // when another owned window blocks the drop.
            this.Follow(sender, e);
            if (AppManager.Instance.App.CertifyOwnedWindow())
            {
                e.Handled = true;
                return;
            }

            // Re-enables drops that GalleryWindowIndex_DragEnter may have turned off while the
            // pointer was over a system album.
            this._viewModel.GalleryAllowDrop = true;
            if (!(sender is ListBox))
            {
                return;
            }

            UIElement uielement = e.OriginalSource as UIElement;
            if (uielement == null)
            {
                return;
            }

            //激活拖拽区域 临时性效果比对，不等不过滤 防止1px忽略
            Point point = new Point(0, 0);
            if (this.currentItem.Equals(point))
            {
                this.currentItem = e.GetPosition(uielement);
                this.InitDragAlbumItemActiveStatus();
            }
            else
            {
                Point point2 = e.GetPosition(uielement);
                if (this.currentItem.X != point2.X || this.currentItem.Y != point2.Y)
                {
                    this.InitDragAlbumItemActiveStatus();
                }
            }

            // The effect defaults to None and becomes Copy only when the pointer is over an album
            // that accepts the files, which gives the user the no-drop cursor elsewhere.
            e.Effects = DragDropEffects.None;
            if (this.dropGalleryAlbum != null)
            {
                // A previously highlighted "all device files" or "all cloud files" item loses its
                // highlight and move flag on every pass.
                if (this.dropGalleryAlbum.ItemType == (int)GalleryAlbumItemType.AllDeviceFiles || this.dropGalleryAlbum.ItemType == (int)GalleryAlbumItemType.AllCloudFiles)
                {
                    this.dropGalleryAlbum.IsDragMoveActiveSelect = false;
                    this.dropGalleryAlbum.IsCanMove = false;
                }
            }

            //激活拖拽区域
            Point p = e.GetPosition(this.lstBoxAlbum);
            // Hit-tests the album list at the pointer and climbs to the enclosing ListBoxItem to
            // find which album is under it.
            HitTestResult htr = VisualTreeHelper.HitTest(this.lstBoxAlbum, p);
            if (htr == null)
            {
                return;
            }

            var currentListBoxItem = GalleryDragUtils.FindVisualParent<ListBoxItem>(htr.VisualHit);
            if (currentListBoxItem != null)
            {
                this.dropGalleryAlbum = currentListBoxItem.DataContext as GalleryAlbum;
                this._viewModel.DragTextBlock = this.dropGalleryAlbum.AlbumTitle;
                if (this.dropGalleryAlbum != null && !string.IsNullOrEmpty(this.dropGalleryAlbum.AlbumId))
                {
                    // An album is a valid target when it is not one of the system albums that
                    // cannot take uploads, or when it is the "all device files" item.
                    if (!SyreBex.Common.GlobalConstDescription.CANNOTUPLOADSYSTEMALBUMIDS.Contains(this.dropGalleryAlbum.AlbumId) || this.dropGalleryAlbum.ItemType == (int)GalleryAlbumItemType.AllDeviceFiles)
                    {
                        this.dropGalleryAlbum.IsDragMoveActiveSelect = true;
                        Point curPoint = e.GetPosition(e.OriginalSource as UIElement);
                        // The popup hides near the edges: within 5 units of the list's right edge,
                        // or in the top 2 units of a Panel. For example, with ActualWidth 220, X =
                        // 216 is at least 215, so the popup hides.
                        if (curPoint.X >= this.lstBoxAlbum.ActualWidth - 5 || (uielement is Panel && curPoint.Y <= 2))
                        {
                            this._viewModel.DragPopIsOpen = false;
                        }
                        else
                        {
                            this._viewModel.DragPopIsOpen = true;
                        }

                        e.Effects = DragDropEffects.Copy;
                    }
                    else
                    {
                        this.dropGalleryAlbum.IsCanMove = false;
                    }
                }
            }

            //防止虽然第一步激活了投放区域，但是鼠标移入了转移的折叠区域等无法成功的情况，使下一次转移无法正常进行
            Point curTempPoint = e.GetPosition(e.OriginalSource as UIElement);
            // The same edge test runs after the target logic and also clears the highlight.
            // Without it, an album activated just before the pointer reached the edge would stay
            // active and disturb the next drag.
            if (curTempPoint.X >= this.lstBoxAlbum.ActualWidth - 5 || (uielement is Panel && curTempPoint.Y <= 2))
            {
                this.InitDragAlbumItemActiveStatus();
                this._viewModel.DragPopIsOpen = false;
            }
        }

        /// <summary>
        /// Follow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Follow(object sender, DragEventArgs e)
        {
            // A drag that allows exactly Copy, Move and Link is captioned as an upload; any other
            // combination of effects is captioned as a move.
            if (e.AllowedEffects == (DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link))
            {
                this.moveOrUpload.Text = Application.Current.FindResource("UploadPhotoTo") as string;
            }
            else
            {
                this.moveOrUpload.Text = Application.Current.FindResource("MovePhotoTo") as string;
            }

            // PointToScreen returns device pixels, and the diagonal of TransformFromDevice turns
            // them into device-independent units. At 150% scaling M11 is about 0.667, so a pointer
            // 300 px right of the window origin gives 300 × 0.667 + 60 = 260 as the horizontal
            // offset.
            Matrix fromDevice = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformFromDevice;
            double dbDPIx = fromDevice.M11;
            double dbDPIy = fromDevice.M22;
            Point InWindow = this.PointToScreen(e.GetPosition(this));
            Point location3 = Application.Current.MainWindow.PointToScreen(new Point(0.0, 0.0));
            this._viewModel.VerticalOffset = (InWindow.Y - location3.Y) * dbDPIy + 80;
            this._viewModel.HorizontalOffset = (InWindow.X - location3.X) * dbDPIx + 60;
        }

        /// <summary>
        /// 鼠标离开投放区域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstBoxAlbum_DragLeave(object sender, DragEventArgs e)
        {
            // Leaving the list removes the preview adorner, clears the hovered album's highlight
            // and closes the popup.
            this.RemoveAdornerLayer();
            this.InitDragAlbumItemActiveStatus();
            this._viewModel.DragPopIsOpen = false;
            var allAlbumsNavGrid = TreeHelper.FindChild<Grid>(GalleryDragUtils.FindVisualParent<Grid>(e.OriginalSource as UIElement), "gdAlbumImage");
            if (allAlbumsNavGrid != null)
            {
                Point p = e.GetPosition(allAlbumsNavGrid);
                // The condition holds whenever X is -7 or less relative to the gdAlbumImage grid;
                // for example X = -10 clears the highlight once more and marks the event handled.
                if (p.X <= -16 || p.X <= -7)
                {
                    this.InitDragAlbumItemActiveStatus();
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// 拖拽放下 移动到其他文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void lstBoxAlbum_Drop(object sender, DragEventArgs e)
        {
            // The preview and popup are removed before any check, so they never remain after a
            // drop, even a blocked one.
            this.RemoveAdornerLayer();
            this._viewModel.DragPopIsOpen = false;
            if (AppManager.Instance.App.CertifyOwnedWindow())
            {
                e.Handled = true;
                return;
            }

            var ap = e.GetPosition(this.lstBoxAlbum);
            if (this.dropGalleryAlbum != null)
            {
                this.dropGalleryAlbum.IsDragMoveActiveSelect = false;
            }

            // A FileDrop means files from outside the app, which are uploaded. Any other data is
            // treated as an internal move of gallery files carried as a string array.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                if (ShareData.AlbumsStatus != 0)
                {
                    MessageBoxHelper.MessageNone(this, this.FindResource("Gallery_EnableUploadInfo") as string, this.FindResource("Button_Confirm") as string, "", Visibility.Collapsed);
                }
                else
                {//已经找到确切文件夹，不考虑大小问题
                    // Uses the album lstBoxAlbum_DragOver last stored in dropGalleryAlbum. Without
                    // a hovered album that has an id, the drop does nothing.
                    if (this.dropGalleryAlbum != null && !string.IsNullOrEmpty(this.dropGalleryAlbum.AlbumId))
                    {
                        List<string> dragCorrectUploadFiles = new List<string>();
                        string[] dropFiles = e.Data.GetData(DataFormats.FileDrop) as string[];
                        if (dropFiles != null && dropFiles.Length != 0)
                        {
                            // The limit is checked twice: once on the dropped items, then on the
                            // files found after folders are expanded. With UploadMaxCount 500,
                            // dropping two folders of 300 files each passes the first check (2)
                            // and fails the second (600).
                            if (dropFiles.Length > ShareData.PcclientProperties.UploadMaxCount)
                            {
                                MessageBoxHelper.MessageError(this, string.Format(this.FindResource("Upload_Warning_OverCount") as string, string.Format("{0:N0}", ShareData.PcclientProperties.UploadMaxCount)), this.FindResource("FullPrompt_Btn") as string, "");
                            }
                            else
                            {
                                foreach (string file in dropFiles)
                                {//处理目录文件列表
                                    FileInfo fi = new FileInfo(file);
                                    // Folders are expanded recursively, so every file inside them
                                    // is collected; extension and content checks are left to
                                    // AddToLocal.
                                    if ((fi.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                                    {
                                        this.GetAllFilesFromSelectDirectory(file, ref dragCorrectUploadFiles);
                                    }
                                    else
                                    {
                                        dragCorrectUploadFiles.Add(file);
                                    }
                                }

                                if (dragCorrectUploadFiles != null && dragCorrectUploadFiles.Count > ShareData.PcclientProperties.UploadMaxCount)
                                {
                                    MessageBoxHelper.MessageError(this, string.Format(this.FindResource("Upload_Warning_OverCount") as string, string.Format("{0:N0}", ShareData.PcclientProperties.UploadMaxCount)), this.FindResource("FullPrompt_Btn") as string, "");
                                }
                                else if (dragCorrectUploadFiles != null && dragCorrectUploadFiles.Count > 0)
                                {
                                    // The album is copied into a local at drop time, so its id is
                                    // fixed before AddToLocal starts.
                                    var needUploadAlbum = this.dropGalleryAlbum; // 最终需要的目标相册
                                    await this.AddToLocal(dragCorrectUploadFiles, needUploadAlbum.AlbumId);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Internal drags carry a string array; a missing or empty array ends the drop
                // without any move.
                string[] dataFormats = e.Data.GetData(typeof(string[])) as string[];
                if (dataFormats == null || dataFormats.Length == 0)
                {
                    return;
                }

                // The drop point taken at the start of the handler is hit-tested again here,
                // instead of trusting dropGalleryAlbum, to find the target album for the move.
                HitTestResult htr = VisualTreeHelper.HitTest(this.lstBoxAlbum, ap);
                if (htr == null)
                {
                    return;
                }

                var currentListBoxItem = GalleryDragUtils.FindVisualParent<ListBoxItem>(htr.VisualHit);
                if (currentListBoxItem == null)
                {
                    return;
                }

                GalleryAlbum galleryAlbum = currentListBoxItem.DataContext as GalleryAlbum;
                if (galleryAlbum != null)
                {
                    AppManager.Instance.Gallery.MoveGalleryFiles(galleryAlbum.AlbumId, true, true);
                    // The field is cleared after a move, so the next drag starts with no
                    // remembered target.
                    this.dropGalleryAlbum = null;
                }
            }
        }

        /// <summary>
        /// Gets the target GalleryAlbum item.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>GalleryAlbum Entity</returns>
        private GalleryAlbum GetTargetGalleryAlbumItem(DragEventArgs e)
        {
            // Returns null when nothing is hit, no ListBoxItem encloses the hit, or an exception
            // is caught and logged.
            GalleryAlbum targetGalleryAlbum = null;
            try
            {
                Point ap = e.GetPosition(this.lstBoxAlbum);
                HitTestResult htr = VisualTreeHelper.HitTest(this.lstBoxAlbum, ap);
                if (htr != null)
                {
                    var currentListBoxItem = GalleryDragUtils.FindVisualParent<ListBoxItem>(htr.VisualHit);
                    if (currentListBoxItem != null)
                    {
                        targetGalleryAlbum = currentListBoxItem.DataContext as GalleryAlbum;
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.WriteErrorLog(exception);
                BiLogManager.Instance.OperateLog(UpLogType.AlbumDragUpload, new Dictionary<string, object> { { nameof(GetTargetGalleryAlbumItem), exception.Message } });
            }

            return targetGalleryAlbum;
        }

        /// <summary>
        /// Initializes the drag album item active status.
        /// </summary>
        private void InitDragAlbumItemActiveStatus()
        {
            if (this.dropGalleryAlbum != null)
            {
                // Resets the remembered album to its idle state: drops allowed again and drag
                // highlight off. It does nothing when no album is remembered.
                this.dropGalleryAlbum.LstBoxAllowDrop = true;
                this.dropGalleryAlbum.IsDragMoveActiveSelect = false;
            }
        }

        /// <summary>
        /// Handles the InitAlbumListHighlightBack event of the GalleryControl control.
        /// </summary>
        private void GalleryControl_InitAlbumListHighlightBack()
        {
            this.InitDragAlbumItemActiveStatus();
        }

        /// <summary>
        /// Handles the DragOver event of the StackPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DragEventArgs" /> instance containing the event data.</param>
        private void StackPanel_DragOver(object sender, DragEventArgs e)
        {
            // Clears the highlight and marks the event handled, which stops this DragOver from
            // bubbling to ancestor handlers that do not listen for handled events.
            this.InitDragAlbumItemActiveStatus();
            e.Handled = true;
        }

        /// <summary>
        /// 蒙版到列表用Enter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GalleryWindowIndex_DragEnter(object sender, DragEventArgs e)
        {
            // Only drags allowing exactly Copy, Move and Link get a preview; other drags are
            // ignored here.
            if (e.AllowedEffects == (DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link))
            {
                // Cleared first, so DragOver and RemoveAdornerLayer see no layer when this call
                // returns before building a preview.
                this._AdornerLayer = null;
                // The data object is compared by reference, so the file list is read from it only
                // once per drag even though DragEnter fires again on each child element.
                if (!object.ReferenceEquals(this.dragDataTemple, e.Data))
                {
                    this.dragDataTemple = e.Data;
                    this.dragFilesTemple = e.Data.GetData(DataFormats.FileDrop) as string[];
                }

                if (this.dragFilesTemple != null && this.dragFilesTemple.Count() > 0)
                {
                    var targetAlbumitem = this.GetTargetGalleryAlbumItem(e);
                    GalleryAlbum destAlbum;
                    // The preview targets the hovered album when it has an id, otherwise the
                    // selected album.
                    if (targetAlbumitem != null && !string.IsNullOrEmpty(targetAlbumitem.AlbumId))
                    {
                        destAlbum = targetAlbumitem;
                    }
                    else
                    {
                        destAlbum = this._viewModel.SelectedAlbum;
                    }

                    // While drops are allowed, a null or system target ends here without a
                    // preview, and the drop flag is cleared when the selected album is a system
                    // album. Once the flag is false this check is skipped and the preview is built
                    // anyway.
                    if (this._viewModel.GalleryAllowDrop)  //允许多次拖拽遍历，但最终确定后不允许拖拽放入
                    {
                        if (destAlbum == null || SyreBex.Common.GlobalConstDescription.CANNOTUPLOADSYSTEMALBUMIDS.Contains(destAlbum.AlbumId))
                        {
                            if (this._viewModel.SelectedAlbum != null && SyreBex.Common.GlobalConstDescription.CANNOTUPLOADSYSTEMALBUMIDS.Contains(this._viewModel.SelectedAlbum.AlbumId))
                            {
                                this._viewModel.GalleryAllowDrop = false;
                            }

                            return;
                        }
                    }

                    this._viewModel.GalleryAllowDrop = true;

                    Image customDragElementImage = new Image();

                    // A 100×100 shell thumbnail of the first dragged file is the preview image;
                    // the file count is drawn by the adorner.
                    Bitmap firstIcon = SyreBex.Service.UpDownLoad.WindowsThumbnailProvider.GetThumbnail(
                            this.dragFilesTemple[0],
                            100,
                            100,
                            SyreBex.Service.UpDownLoad.ThumbnailOptions.None);

                    // GetHbitmap makes an unmanaged GDI bitmap. It is copied into a WPF
                    // BitmapSource and then freed with DeleteObject in the finally block, with the
                    // managed Bitmap disposed as well.
                    IntPtr hBitmap = firstIcon.GetHbitmap();
                    BitmapSource source;
                    try
                    {
                        source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                        firstIcon.Dispose();
                    }

                    customDragElementImage.Source = source;

                    this._AdornerLayer = AdornerLayer.GetAdornerLayer(this.gridAlbumList);

                    // The zero-sized placeholder joins the grid so the adorner has an element in
                    // gridAlbumList to attach to.
                    this.gridAlbumList.Children.Add(this.uIElement);

                    // The adorner is sized 104×104 around the 100×100 thumbnail and shows how many
                    // files are being dragged.
                    this.adorner = new DragDropAdorner(this.uIElement, 104, 104, this.dragFilesTemple.Count(), customDragElementImage);

                    this._AdornerLayer.Add(this.adorner);
                }
            }
        }

        /// <summary>
        /// 蒙版鼠标拖拽移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GalleryWindowIndex_DragOver(object sender, DragEventArgs e)
        {
            if (e.AllowedEffects == (DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link))
            {
                if (this._AdornerLayer != null)
                {
                    // Update makes the adorner layer re-render the preview on each move; nothing
                    // happens when DragEnter did not build one.
                    this._AdornerLayer.Update();
                }
            }
        }

        /// <summary>
        /// 删除蒙版
        /// </summary>
        private void RemoveAdornerLayer()
        {
            if (this._AdornerLayer != null)
            {
                // The adorner is removed only when a layer is held; the placeholder image is
                // removed from the grid in either case.
                this._AdornerLayer.Remove(this.adorner);
            }

            this.gridAlbumList.Children.Remove(this.uIElement);
        }

        /// <summary>
        /// 鼠标离开蒙版
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GalleryWindowIndex_DragLeave(object sender, DragEventArgs e)
        {
            this.RemoveAdornerLayer();
        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstBoxAlbum_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBox)
            {
                GalleryAlbum album = ((sender as ListBox)).SelectedItem as GalleryAlbum;
                // The context menu opens only outside album insertion, and only for albums that
                // are neither the "all device files" item nor the "create album" item.
                if (this._viewModel._albumOperateType != AlbumOperateType.InsertAlbum)
                {
                    if (album != null)
                    {
                        if (album.ItemType != (int)GalleryAlbumItemType.AllDeviceFiles && album.ItemType != (int)GalleryAlbumItemType.CreateAlbum)
                        {
                            this.lstBoxAlbum.ContextMenu.IsOpen = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 选择文件目录时，获取文件列表
        /// </summary>
        /// <param name="dirs"></param>
        /// <param name="dragCorrectUploadFiles"></param>
        public void GetAllFilesFromSelectDirectory(string dirs, ref List<string> dragCorrectUploadFiles)
        {
            // Depth-first walk: subfolders recurse and files are appended to the shared list.
            // Access errors from GetFileSystemInfos are not caught here and reach the drop
            // handler.
            DirectoryInfo root = new DirectoryInfo(dirs);

            foreach (FileSystemInfo file in root.GetFileSystemInfos())
            {
                if (file is DirectoryInfo)
                {
                    this.GetAllFilesFromSelectDirectory(file.FullName, ref dragCorrectUploadFiles);
                }
                else
                {
                    dragCorrectUploadFiles.Add(file.FullName);
                }
            }
        }

        /// <summary>
        /// 列表框拖拽投放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void GalleryWindowIndex_Drop(object sender, DragEventArgs e)
        {
            // Handles external file drops on the whole window, so files can be dropped anywhere
            // and not only on an album row.
            if (e.AllowedEffects == (DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link))
            {
                this.RemoveAdornerLayer();
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    // Checks run in order: albums status, blocking owned window, free space, then
                    // file counts; the first failing check ends the drop.
                    if (ShareData.AlbumsStatus != 0)
                    {
                        MessageBoxHelper.MessageNone(this, this.FindResource("Gallery_EnableUploadInfo") as string, this.FindResource("Button_Confirm") as string, "", Visibility.Collapsed);
                        return;
                    }

                    if (AppManager.Instance.App.CertifyOwnedWindow())
                    {
                        e.Handled = true;
                        return;
                    }

                    if (!await AppManager.Instance.App.HasEnoughSpace())
                    {
                        return;
                    }

                    List<string> dragCorrectUploadFiles = new List<string>();
                    string[] dropFiles = e.Data.GetData(DataFormats.FileDrop) as string[];

                    if (dropFiles != null && dropFiles.Length != 0)
                    {
                        if (dropFiles.Length > ShareData.PcclientProperties.UploadMaxCount)
                        {
                            MessageBoxHelper.MessageError(this, string.Format(this.FindResource("Upload_Warning_OverCount") as string, string.Format("{0:N0}", ShareData.PcclientProperties.UploadMaxCount)), this.FindResource("FullPrompt_Btn") as string, "");
                        }
                        else
                        {
                            foreach (string file in dropFiles)
                            {
                                // 处理目录文件列表
                                FileInfo fi = new FileInfo(file);

                                if ((fi.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                                {
                                    this.GetAllFilesFromSelectDirectory(file, ref dragCorrectUploadFiles);
                                }
                                else
                                {
                                    dragCorrectUploadFiles.Add(file);
                                }
                            }

                            if (dragCorrectUploadFiles != null && dragCorrectUploadFiles.Count > ShareData.PcclientProperties.UploadMaxCount)
                            {
                                MessageBoxHelper.MessageError(this, string.Format(this.FindResource("Upload_Warning_OverCount") as string, string.Format("{0:N0}", ShareData.PcclientProperties.UploadMaxCount)), this.FindResource("FullPrompt_Btn") as string, "");
                            }
                            else if (dragCorrectUploadFiles != null && dragCorrectUploadFiles.Count > 0)
                            {
                                // The target is the album under the pointer when it has an id,
                                // otherwise the currently selected album.
                                var targetAlbumitem = this.GetTargetGalleryAlbumItem(e);
                                GalleryAlbum destAlbum;
                                if (targetAlbumitem != null && !string.IsNullOrEmpty(targetAlbumitem.AlbumId))
                                {
                                    destAlbum = targetAlbumitem;
                                }
                                else
                                {
                                    destAlbum = this._viewModel.SelectedAlbum;
                                }

                                // 弹出框选择相册：默认相册系统相册
                                if (destAlbum == null || SyreBex.Common.GlobalConstDescription.CANNOTUPLOADSYSTEMALBUMIDS.Contains(destAlbum.AlbumId))
                                {
                                    this.SelectAlbumsWindowUpload(dragCorrectUploadFiles);
                                }
                                else if (this._viewModel.SelectedAlbum != null && this._viewModel.SelectedAlbum.AlbumId.Equals(destAlbum.AlbumId))
                                {
                                    this._viewModel.ChangeSelectAlbum(destAlbum.AlbumId);
                                    LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.ThumbnailUploadAll, this.GetType().Name, nameof(this.GalleryWindowIndex_Drop), "Drop photo to AlbumId: " + destAlbum.AlbumId);
                                    BiLogManager.Instance.OperateLog(UpLogType.ThumbnailUploadAll, new Dictionary<string, object> { { nameof(this.GalleryWindowIndex_Drop), "Drop photo to AlbumId: " + destAlbum.AlbumId } });
                                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UpLoad, OperateType.DragDrop, 1, SyreBex.Service.OperationLog.OperationLogManger.GetExtend(new KeyValuePair<string, object>[] { Pairing.PairedWith("num", dragCorrectUploadFiles.Count()), Pairing.PairedWith("total", AppManager.Instance.Gallery.GetOriginalSource().Count) }));
                                    // 已经找到确切文件夹，不考虑大小问题
                                    await this.AddToLocal(dragCorrectUploadFiles, destAlbum.AlbumId);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GalleryWindowIndex_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click anywhere in the window tells the view model the click was outside the album
            // list.
            this._viewModel.ClickOutSideFromAlbumList();
        }

        /// <summary>
        /// Handles the MouseMove event of the GalleryWindowIndex control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void GalleryWindowIndex_MouseMove(object sender, MouseEventArgs e)
        {
            // Any plain mouse move re-enables drops that GalleryWindowIndex_DragEnter may have
            // turned off.
            this._viewModel.GalleryAllowDrop = true;
        }

        /// <summary>
        /// 选中相册：加载其照片（视图模型在 MouseLeftButtonDownCommand 中处理标题行和恢复上次选中）
        /// </summary>
        private void lstBoxAlbum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected album's title goes to the view model's command; it is null when the
            // selection is cleared.
            this._viewModel.MouseLeftButtonDownCommand.Execute(this._viewModel.SelectedAlbum?.AlbumTitle);
        }

        /// <summary>
        /// 新建或重命名相册的编辑框失去焦点时提交
        /// </summary>
        private void AlbumTitleEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            // The editor's DataContext, normally the album being named, goes to the view model's
            // commit command; it is null if the sender is not a FrameworkElement.
            this._viewModel.LostFocusCommand.Execute((sender as FrameworkElement)?.DataContext);
        }

        /// <summary>
        /// 在移动弹出框中选中目标相册：移动所选照片
        /// </summary>
        private void movePhotoListBoxAlbum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes the view model's SelectedMoveAlbum, which the move popup's list binding sets,
            // to the move command.
            this._viewModel.MoveAlbumList_SelectionChangedCommand.Execute(this._viewModel.SelectedMoveAlbum);
        }
        #endregion private
    }
}
