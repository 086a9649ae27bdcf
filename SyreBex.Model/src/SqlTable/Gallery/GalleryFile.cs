/*
 * Holds one gallery item's stored fields and UI state as a bindable object, and many of its
 * setters raise change notifications through SetProperty. Several values are derived rather than
 * stored: IsRecycle follows RecycleAlbumId, DateText is computed lazily from CreateTime, SortTime
 * reads and writes CreateTime, MediaType follows FileType, and SyncState is recomputed whenever
 * GalleryState is assigned. The setters for AlbumId, RecycleAlbumId, GalleryState and IsFavorite
 * share one lock, while ServerAlbumId uses a separate one. Assigning AlbumId, IsRecycle or
 * RecycleAlbumId clears IsSelected.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;

namespace SyreBex.Model.SqlTable.Gallery
{
    public class GalleryFile : BindableBase
    {
        /// <summary>
        /// Taken only by the setters of RecycleAlbumId, GalleryState, AlbumId and IsFavorite, while
        /// their getters read without it; the IsRecycle, IsSelected and SyncState setters called
        /// inside those setters run while it is held.
        /// </summary>
        private readonly object _objectlock = new object();

        /// <summary>
        /// 条目类型
        /// </summary>
        private GalleryItemType galleryItemType = GalleryItemType.Photos;

        public bool IsRecycle
        {
            get
            {
                // Each read recomputes the value from RecycleAlbumId and writes it back to the
                // field, so the result always follows RecycleAlbumId; for example, assigning true
                // while RecycleAlbumId is empty still reads back false.
                isRecycle = !String.IsNullOrEmpty(RecycleAlbumId);
                return isRecycle;
            }
            set
            {
                SetProperty(ref isRecycle, value);
                // Any assignment drops the selection, even when the value is unchanged.
                IsSelected = false;
            }
        }

        private bool isRecycle;

        public GalleryItemType GalleryItemType
        {
            get { return galleryItemType; }
            set { galleryItemType = value; }
        }

        /// <summary>
        /// 是否全选 UI使用
        /// </summary>
        public bool IsTotalSelected
        {
            get { return isTotalSelected; }
            set { SetProperty(ref isTotalSelected, value); }
        }
        private bool isTotalSelected;

        /// <summary>
        /// 在拖拽前，有没有选中
        /// </summary>
        public bool IsToDragBeforeSelect
        {
            get { return isToDragBeforeSelect; }
            set { SetProperty(ref isToDragBeforeSelect, value); }
        }
        private bool isToDragBeforeSelect;

        /// <summary>
        /// 拍摄日期int
        /// </summary>
        public int DateText
        {
            get
            {
                // The value is computed only while the cached value is 0, so after a non-zero
                // result, later CreateTime changes are not reflected unless DateText is assigned,
                // for example reset to 0.
                if (dateText == 0)
                {
                    dateText = TimeHelper.GetDateText(CreateTime);
                    if (dateText == 19700101)
                    {
                        // The 19700101 result stays cached in dateText, so this reset of
                        // CreateTime to 0 happens once and does not trigger a recompute.
                        CreateTime = 0L;
                    }
                }
                return dateText;
            }
            set { SetProperty(ref dateText, value); }
        }
        private int dateText = 0;

        public List<GalleryFile> ContinuousItemList
        {
            get { return continuousItemList; }
            set { continuousItemList = value; }
        }
        private List<GalleryFile> continuousItemList;

        public bool IsExistLocalFile
        {
            get { return _isExistLocalFile; }
            set { SetProperty(ref _isExistLocalFile, value); }
        }
        private bool _isExistLocalFile;

        public string ThumbnailUrl { get; set; }

        public bool SyncState
        {
            get { return _syncState; }
            set { SetProperty(ref _syncState, value); }
        }
        private bool _syncState;

        public string UniqueId
        {
            get { return uniqueId; }
            set { SetProperty(ref uniqueId, value); }
        }
        private string uniqueId;

        public string FileId { get; set; }

        public string VideoThumbId { get; set; }
        public string Hash { get; set; }

        public long CreateTime
        {
            get { return createTime; }
            set { SetProperty(ref createTime, value); }
        }
        private long createTime;

        public long FirstUpdateTime
        {
            get { return firstUpdateTime; }
            set { SetProperty(ref firstUpdateTime, value); }
        }
        private long firstUpdateTime;

        /// <summary>
        /// 排序时间：即拍摄时间 CreateTime。Settable because PropertyHelper.CloneModel copies
        /// every property.
        /// </summary>
        public long SortTime
        {
            get { return CreateTime; }
            set { CreateTime = value; }
        }

        /// <summary>
        /// 媒体类型：2 视频，1 图片，由 FileType 得出；CloneModel 复制 FileType，所以设置不改变它。
        /// </summary>
        public int MediaType
        {
            // Example: FileType Video gives 2, while IMAGE, NONE or UNKOWN give 1; values assigned
            // to the empty setter are discarded.
            get { return FileType.Video.Equals(FileType) ? 2 : 1; }
            set { }
        }

        public string ThumbFileId { get; set; }

        public string LcdFileId { get; set; }

        public long Size { get; set; }

        public string RecycleAlbumId
        {
            get { return recycleAlbumId; }
            set
            {
                lock (_objectlock)
                {
                    // IsRecycle is assigned before the id is stored, so its setter clears
                    // IsSelected first; null or an empty string marks the item as not recycled.
                    IsRecycle = !String.IsNullOrEmpty(value);
                    SetProperty(ref recycleAlbumId, value);
                }
            }
        }
        private string recycleAlbumId;

        public long RecycleTime
        {
            get { return recycletime; }
            set { SetProperty(ref recycletime, value); }
        }

        private long recycletime;

        public string Guid
        {
            get { return _guid; }
            set { SetProperty(ref _guid, value); }
        }
        private string _guid;

        public string Expand
        {
            get { return expand; }
            set { expand = value; }
        }
        private string expand;

        public GalleryState GalleryState
        {
            get { return galleryState; }
            set 
            {
                lock (_objectlock)
                {
                    SetProperty(ref galleryState, value);

                    // SyncState is derived only at the moment GalleryState is assigned, from the
                    // current IsDeleted and FileId, so assigning those later leaves SyncState
                    // stale until the state is set again.
                    if (IsDeleted)
                    {
                        SyncState = false;
                    }
                    else
                    {
                        // Example: IsAdded gives true; IsUpdated gives true only while FileId is
                        // null or empty; any other state gives false.
                        SyncState = GalleryState.IsAdded.Equals(GalleryState) || (GalleryState.IsUpdated.Equals(GalleryState) && String.IsNullOrEmpty(FileId));
                    }
                } 
            }
        }
        private GalleryState galleryState;

        public bool IsLocalUpload
        {
            get { return _isLocalUpload; }
            set { SetProperty(ref _isLocalUpload, value); }
        }
        private bool _isLocalUpload;

        public long LocalUploadTime
        {
            get { return _localUploadTime; }
            set { SetProperty(ref _localUploadTime, value); }
        }
        private long _localUploadTime;

        public string OriginalAlbumId { get; set; }

        public string ServerAlbumId
        {
            get
            {
                // Uses _locker rather than _objectlock, so ServerAlbumId reads and writes are
                // serialized with each other but not with the other locked setters.
                lock (_locker)
                {
                    return _serverAlbumId;
                }
            }
            set
            {
                lock (_locker)
                {
                    SetProperty(ref _serverAlbumId, value);
                }
            }
        }
        private string _serverAlbumId = null;

        private object _locker = new object();

        public int Offset { get; set; }

        public string LocalPath
        {
            get { return localPath; }
            set { SetProperty(ref localPath, value); }
        }
        private string localPath;

        public long OperateTime { get; set; }

        public string CoverUniqueId { get; set; }

        /// <summary>
        /// 连拍类型
        /// </summary>
        public ContinuousShootingType ContinuousType { get; set; }

        /// <summary>
        /// 连拍合集名称
        /// </summary>
        public string ContinuousName { get; set; }

        /// <summary>
        /// A plain auto-property with no notification, it only affects SyncState the next time
        /// GalleryState is assigned.
        /// </summary>
        public bool IsDeleted { get; set; }

        public string FileName
        {
            get { return filename; }
            set { SetProperty(ref filename, value); }
        }
        private string filename;

        /// <summary>
        /// 用于标记已选中图片状态
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }
        private bool isSelected;

        public string AlbumId
        {
            get { return albumId; }
            set
            {
                lock (_objectlock)
                {
                    SetProperty(ref albumId, value);
                    // Moving the item to another album clears its selection.
                    IsSelected = false;
                }
            }
        }
        private string albumId;
        public bool IsFavorite
        {
            get { return isFavorite; }
            set
            {
                lock (_objectlock)
                {
                    SetProperty(ref isFavorite, value);
                }
            }
        }
        private bool isFavorite;

        public FileType FileType
        {
            get
            {
                if (FileType.UNKOWN.Equals(fileType))
                {
                    // While FileType has never been assigned, reads fall back to SavedFileType,
                    // which can be set on its own, for example when the item is loaded; an
                    // untouched item reads UNKOWN because both fields start that way.
                    fileType = SavedFileType;
                }
                return fileType;
            }
            set
            {
                SetProperty(ref fileType, value);
                if (FileType.NONE.Equals(fileType))
                {
                    // Example: assigning NONE leaves FileType reading NONE but stores IMAGE as the
                    // saved type; assigning UNKOWN also sets the saved type to UNKOWN.
                    SavedFileType = FileType.IMAGE;
                }
                else
                {
                    SavedFileType = fileType; // 防止被云端类型改变，将下载时指定的类型指定到保存时类型。
                }
            }
        }

        private FileType fileType = FileType.UNKOWN;

        public FileType SavedFileType
        {
            get { return savedFileType; }
            set
            {
                SetProperty(ref savedFileType, value);
            }
        }
        private FileType savedFileType = FileType.UNKOWN;

        public string CheckSumn { get; set; }

        public DateTime Sdsmtime
        {
            get { return sdsmtime; }
            // Unlike most members, this setter raises no change notification.
            set { sdsmtime = value; }
        }
        private DateTime sdsmtime;

        /// <summary>
        /// ios上传的视频下载到pc本地的地址
        /// </summary>
        public string VideoDownloadLocalPath
        {
            get { return videoDownloadLocalPath; }
            set { SetProperty(ref videoDownloadLocalPath, value); }
        }
        private string videoDownloadLocalPath;
    }
}
