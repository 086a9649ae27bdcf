using SyreBex.Common.Mvvm;
using SyreBex.Gallery.Model;
using SyreBex.Global;
using System;

namespace SyreBex.Gallery.ViewModel
{
    /// <summary>
    /// Backs the new-album dialog: the name is cleaned, the album is created through the album
    /// list (IGalleryAlbums.AddAlbum) and the dialog ends with the result.
    /// </summary>
    public class AddPhotoAlbumViewModel : BindableBase
    {
        /// <summary>
        /// 是否是上传时新建
        /// </summary>
        private readonly bool _isUpload;

        /// <summary>
        /// 相册名称
        /// </summary>
        private string _albumTitle;

        /// <summary>
        /// 相册名称
        /// </summary>
        public string AlbumTitle
        {
            get { return _albumTitle; }
            set { SetProperty(ref _albumTitle, value); }
        }

        /// <summary>
        /// 新建的相册
        /// </summary>
        public GalleryAlbum SelectedGalleryAlbum { get; private set; }

        /// <summary>
        /// 命令 确定
        /// </summary>
        public RelayCommand OKCommand { get; set; }

        /// <summary>
        /// 命令 取消/关闭
        /// </summary>
        public RelayCommand CloseWindowCommand { get; set; }

        /// <summary>
        /// 窗口结果：true 已新建
        /// </summary>
        public event Action<bool> DialogeResultAction;

        /// <summary>
        /// 新建期间窗口缩为零(新建后的移动可能弹出同名提示)
        /// </summary>
        public event Action AddPhotoAlbumToZero;

        public AddPhotoAlbumViewModel(bool isUpload)
        {
            _isUpload = isUpload;
            OKCommand = new RelayCommand(OK);
            CloseWindowCommand = new RelayCommand(() => DialogeResultAction?.Invoke(false));
        }

        /// <summary>
        /// 新建相册
        /// </summary>
        private void OK()
        {
            string name = AppManager.Instance.GalleryAlbums.VertifyAlbumNameIllegal(AlbumTitle ?? string.Empty);
            // An empty name keeps the dialog open.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            AddPhotoAlbumToZero?.Invoke();
            SelectedGalleryAlbum = AppManager.Instance.GalleryAlbums.AddAlbum(name, _isUpload);
            if (SelectedGalleryAlbum != null)
            {
                Messenger.Instance().Notify("RefreshAlbumListCommand", SelectedGalleryAlbum);
            }
            DialogeResultAction?.Invoke(SelectedGalleryAlbum != null);
        }
    }
}
