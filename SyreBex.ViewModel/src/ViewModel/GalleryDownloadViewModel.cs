/*
 * Download view model for gallery-sync downloads; when a GalleryFile is supplied, the task's
 * AlbumId is set from it before the server path is resolved by the base class.
 */
using SyreBex.Model;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Model.SqlTable.Main;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 多端同步的下载表结构
    /// </summary>
    public class GalleryDownloadViewModel : DownloadViewModel
    {
        private bool _isNew;
        private GalleryFile downloadGalleryFile;//多端同步中要下载的文件

        /// <summary>
        /// With this constructor isNew is false and no gallery file is set, so GetServerPath uses
        /// the base lookup unchanged.
        /// </summary>
        public GalleryDownloadViewModel(DownloadTask task) : this( task, false, null) { }
        public GalleryDownloadViewModel(DownloadTask task, bool isNew, GalleryFile galleryFile) : base(task)
        {
            downloadGalleryFile = galleryFile;
            _isNew = isNew;

        }

        /// <summary>
        /// The server album id is tried first; if the base lookup reports success (ret true) but
        /// returns an empty path, AlbumId is used for another lookup. Task.AlbumId keeps the last
        /// id tried.
        /// </summary>
        public override string GetServerPath(out bool ret)
        {
            if (downloadGalleryFile == null)
            {
                return base.GetServerPath(out ret);
            }
            this.Task.AlbumId = downloadGalleryFile.ServerAlbumId; //避免重命名导致原始数据相册ID不一致问题
            string path = base.GetServerPath(out ret);
             if (ret && string.IsNullOrEmpty(path))
            {
                this.Task.AlbumId = downloadGalleryFile.AlbumId; //若3000也为空
                path = base.GetServerPath(out ret);
                if (ret && string.IsNullOrEmpty(path))
                {
                    this.Task.AlbumId = downloadGalleryFile.AlbumId;//若3000也为空
                    path = base.GetServerPath(out ret);
                }
            }

            return path;
        }
    }
}
