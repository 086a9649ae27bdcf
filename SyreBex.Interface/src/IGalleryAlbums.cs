/*
 * Album-list contract for adding, setting, deleting and looking up albums, refreshing list state
 * after collection changes, controlling the selection window and download-all entry, and logging
 * album and scroll operations. Lookups use album id strings, and GetAlbums returns a dictionary
 * from string to Album.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using SyreBex.Common.Enum;
using SyreBex.Gallery.Model;
using SyreBex.Model.SqlTable.Gallery;

namespace SyreBex.Interface
{
    public interface IGalleryAlbums
    {
        /// <summary>
        /// isUpload defaults to false; the call returns the created GalleryAlbum.
        /// </summary>
        GalleryAlbum AddAlbum(string albumName, bool isUpload = false);

        bool AddSrcAlbum(Album album);

        void ShowSelectAlbumsWindow(bool isNeedSelectFile = true);

        void CanDownloadMoveGallery(bool canDownloadMove);

        void MenuMoveGallery();

        void GalleryGoToNextOrBackStep(CurrentGalleryStatus currentGalleryStatus, bool isBack);

        /// <summary>
        /// Takes a NotifyCollectionChangedAction, so callers pass Add, Remove, Replace, Move or
        /// Reset alongside the album operation type, the item and the album id.
        /// </summary>
        void RefreshAlbumList(AlbumOperateType operateType, NotifyCollectionChangedAction action, GalleryFile albumItemModel,
            string albumId);

        void RefreshVirtualSystemAlbumList(DefaultSystemAlbumType defaultSystemAlbums, bool isShow);

        void RefreshDefaultVisibilitySystemAlbumList(string albumId);

        void HasOrNoPicturesStatus(bool hasPictures);

        bool HasDeleteAlbum();

        /// <summary>
        /// isDownload shows the "download all" entry (Pictures album only); visibility enables it.
        /// The names are the ones the callers pass as named arguments.
        /// </summary>
        void ShowDownloadAll(bool isDownload, bool visibility);

        Dictionary<string, Album> GetAlbums();

        string GetAlbumName(string albumid);

        void SetAlbum(string oldAlbumId, Album newAlbum);

        string VertifyAlbumNameIllegal(string albumName);

        void DeleteDisplayAlbum(string albumId, bool isLocalDelete = true);

        /// <summary>
        /// stopwatch defaults to null and oprTypeDelayedFlag to OprTypeDelayedFlag.none; Stopwatch
        /// carries its full System.Diagnostics name because that namespace is not imported here.
        /// </summary>
        void OperateAlbumChangeLog(OperateType operateType, System.Diagnostics.Stopwatch stopwatch = null,
            OprTypeDelayedFlag oprTypeDelayedFlag = OprTypeDelayedFlag.none);

        /// <summary>
        /// direct is a string and num an int, both required.
        /// </summary>
        void OperateScrollPageLog(string direct, int num);

        void ListBoxFocus();
    }
}
