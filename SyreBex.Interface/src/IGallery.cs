/*
 * Gallery view contract spanning sync refresh, album switching, selection, moving, deleting,
 * favourites, continuous-item grouping, scrolling and timeline display, with GalleryFile as the
 * item type throughout. Several mutating methods take a writeDB flag that defaults to true when
 * omitted.
 */
using System.Collections.Generic;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Gallery;

namespace SyreBex.Interface
{
    public interface IGallery
    {
        void SyncUpdatedRefresh(List<FileInfo> fileInfos);

        void DisplayAblumImage(string defaultId);

        /// <summary>
        /// Both extras are optional: highLight defaults to false and centerFile to null.
        /// </summary>
        void ChangeAlbum(string albumId, bool highLight = false, GalleryFile centerFile = null);

        void ChangePerRowNumber(double count, bool isDetailPage);

        void RefreshGallery(List<GalleryFile> addFiles);

        void DownloadSelectPhotos(bool isDownloadAll = false);

        void DeleteOrRestoreGalleryFiles(GalleryOperateType operateType);

        /// <summary>
        /// writeDB defaults to true, but isDragMove has no default and must always be passed.
        /// </summary>
        void MoveGalleryFiles(string albumId, bool isDragMove, bool writeDB = true);

        void SetFavorite(string uniqueId, bool favorite, bool writeDB = true);

        void ChangeSelectGalleryItem(GalleryFile albumItemModel, CurrentGalleryStatus currentGalleryStatus);

        void DeleteAlbumGalleryFiles(string albumId, bool isLocalDelete = true);

        void CancelGallerySelect();

        /// <summary>
        /// Exposes the collection typed ObservableCollectionWithLock of GalleryFile, the same item
        /// type SetOriginalSource receives with a unique id.
        /// </summary>
        ObservableCollectionWithLock<GalleryFile> GetOriginalSource();

        void RemoveGalleryFile(List<string> uniqueId);

        /// <summary>
        /// Returns a bool and a GalleryFile through the out parameter; as with any C# out
        /// parameter, implementations must assign samemodel on every return path.
        /// </summary>
        bool ExistSameName(string albumid, string filename, string uniqueid, out GalleryFile samemodel);

        void SetOriginalSource(string uniqueid, GalleryFile albumItemModel);

        void MoveFiles(string oldAlbum, string newAlbum);

        void RemoveContinuous(string uniqueId);

        /// <summary>
        /// saveForDataBase defaults to false, unlike the writeDB flags elsewhere in this contract,
        /// which default to true.
        /// </summary>
        bool ClassifyContinuous(GalleryFile galleryFile, bool saveForDataBase = false);

        GalleryFile GetContinuous(string uniqueId);

        bool IsLocalDataLoaded();

        /// <summary>
        /// change defaults to 0 and isBottom to false; height and position are always required.
        /// </summary>
        void RefreshExtendHeight(double height, double position, double change = 0, bool isBottom = false);

        void MouseWheelMove();

        void UpdateVideoPath(string uniqueId, string path);

        void HighLightGallerySelected(GalleryFile galleryFile);

        void SetSdsmTime(List<FileInfo> modifyFile);

        void TimeLineVisible(bool isVisible);

        void TimeLineTopYearChange(double percent);
    }
}
