/*
 * Bindable summary of one album: its identifier, the URI of its cover image and its title, each
 * notified through SetProperty when replaced.
 */
using SyreBex.Common.Mvvm;
using System;

namespace SyreBex.Model
{
    /// <summary>
    /// 相册简单信息
    /// </summary>
    public class PhotoAlbum : BindableBase
    {
        private string _albumId;
        /// <summary>
        /// 唯一标识符
        /// </summary>
        public string AlbumId
        {
            get { return _albumId; }
            set { SetProperty(ref _albumId, value); }
        }

        /// <summary>
        /// AlbumImageUri is a Uri object, so callers holding text must construct the Uri first. It
        /// is null until assigned.
        /// </summary>
        private Uri _albumImageUri;
        /// <summary>
        /// 首图URI
        /// </summary>
        public Uri AlbumImageUri
        {
            get { return _albumImageUri; }
            set { SetProperty(ref _albumImageUri, value); }
        }

        private string _albumTitle;
        /// <summary>
        /// 首图标题
        /// </summary>
        public string AlbumTitle
        {
            get { return _albumTitle; }
            set { SetProperty(ref _albumTitle, value); }
        }
    }
}
