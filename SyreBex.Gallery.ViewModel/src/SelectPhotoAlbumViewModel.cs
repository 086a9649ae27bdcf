/*
 * Backs an album picker. It copies the given albums into an observable list, tracks the selection,
 * and reports the outcome through CloseTrigger. The trigger is set to true from OK or double-click
 * when an album is selected, and to false from close. The New button only raises
 * ShowAddPhotoAlbumWindowAction. When a "RefreshAlbumListCommand" message arrives through
 * Messenger, RefreshAlbumList appends that album if it is not already listed and selects it.
 * DragFilePaths and IsGalleryMoveOperator are stored for binding but are not read here.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Gallery.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyreBex.Gallery.ViewModel
{
    public class SelectPhotoAlbumViewModel : BindableBase
    {
        /// <summary>
        /// 关闭窗口触发器
        /// </summary>
        private bool? _closeTrigger;

        /// <summary>
        /// 关闭窗口触发器
        /// </summary>
        public bool? CloseTrigger
        {
            get { return _closeTrigger; }
            set
            {
                SetProperty<bool?>(ref _closeTrigger, value);
            }
        }

        /// <summary>
        /// 判断是否画廊批量移动操作
        /// </summary>
        private bool _isGalleryMoveOperator;

        /// <summary>
        /// 判断是否画廊批量移动操作
        /// </summary>
        public bool IsGalleryMoveOperator
        {
            get { return _isGalleryMoveOperator; }
            set
            {
                SetProperty<bool>(ref _isGalleryMoveOperator, value);
            }
        }

        /// <summary>
        /// 命令 选择相册界面点击OK
        /// </summary>
        public RelayCommand OKCommand { get; set; }

        /// <summary>
        /// 命令 选择相册界面点击X
        /// </summary>
        public RelayCommand CloseWindowCommand { get; set; }

        /// <summary>
        /// 命令 选择相册界面点击新建
        /// </summary>
        public RelayCommand ShowAddPhotoAlbumWindowCommand { get; set; }

        /// <summary>
        /// 命令 选择相册界面 双击 确认操作
        /// </summary>
        public RelayCommand DoubleClickCommitCommand { get; set; }

        /// <summary>
        /// 显示增加相册窗口Action
        /// </summary>
        public event Action ShowAddPhotoAlbumWindowAction;

        /// <summary>
        /// 选择相册
        /// </summary>
        private GalleryAlbum _selectedAlbum;

        /// <summary>
        /// 画廊相册列表
        /// </summary>
        private ObservableCollection<GalleryAlbum> _listGalleryAlbum;

        /// <summary>
        /// 选择相册
        /// </summary>
        public GalleryAlbum SelectedAlbum
        {
            get
            {
                return _selectedAlbum;
            }
            set
            {
                SetProperty<GalleryAlbum>(ref this._selectedAlbum, value);
            }
        }

        /// <summary>
        /// 拖拽到相册的文件路径
        /// </summary>
        public List<string> DragFilePaths
        {
            get { return _dragFilePaths; }
            set
            {
                SetProperty<List<string>>(ref _dragFilePaths, value);
            }
        }

        /// <summary>
        /// 用来接收拖拽排序时复制的文件路径
        /// </summary>
        private List<string> _dragFilePaths = new List<string>();

        public SelectPhotoAlbumViewModel(List<GalleryAlbum> albums)
        {
            // With a null albums argument, ListGalleryAlbum stays null. RefreshAlbumList then
            // skips adding and only changes the selection.
            OrderAlbums(albums);
            InitialCommands();
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitialCommands()
        {
            CloseWindowCommand = new RelayCommand(CloseWindow);
            OKCommand = new RelayCommand(OK);
            ShowAddPhotoAlbumWindowCommand = new RelayCommand(ShowAddPhotoAlbumWindow);
            // Double-click shares the OK handler, so it also does nothing until an album is
            // selected.
            DoubleClickCommitCommand = new RelayCommand(OK);
            // Each new instance registers its own handler for "RefreshAlbumListCommand" messages
            // that carry a GalleryAlbum.
            Messenger.Instance().Register<GalleryAlbum>("RefreshAlbumListCommand", RefreshAlbumList);
        }

        /// <summary>
        /// 画廊相册列表
        /// </summary>
        public ObservableCollection<GalleryAlbum> ListGalleryAlbum
        {
            get
            {
                return _listGalleryAlbum;
            }
            set
            {
                SetProperty<ObservableCollection<GalleryAlbum>>(ref _listGalleryAlbum, value);
            }
        }

        /// <summary>
        /// 初始化画廊相册列表
        /// </summary>
        private void OrderAlbums(List<GalleryAlbum> albums)
        {
            if (albums == null)
            {
                return;
            }

            // A new collection is assigned once through the property and then filled with Add
            // calls. A bound view therefore sees one property change followed by one collection
            // change per album, in the given order.
            this.ListGalleryAlbum = new ObservableCollection<GalleryAlbum>();

            foreach (GalleryAlbum album in albums)
            {
                this.ListGalleryAlbum.Add(album);
            }
        }

        /// <summary>
        /// 关闭逻辑
        /// </summary>
        private void CloseWindow()
        {
            // Writes false whether or not an album is selected. OK is the only path that writes
            // true.
            CloseTrigger = false;
        }

        /// <summary>
        /// 显示新建相册窗口
        /// </summary>
        private void ShowAddPhotoAlbumWindow()
        {
            // The null check skips the raise when nothing has subscribed. Invoking a null delegate
            // would throw NullReferenceException.
            if (this.ShowAddPhotoAlbumWindowAction != null)
            {
                this.ShowAddPhotoAlbumWindowAction();
            }
        }

        /// <summary>
        /// 确认操作相册
        /// </summary>
        private void OK()
        {
            // Without a selection, CloseTrigger keeps its current value and the window stays open.
            if (this.SelectedAlbum == null)
            {
                return;
            }

            CloseTrigger = true;
        }

        /// <summary>
        /// 刷新画廊相册列表
        /// </summary>
        private void RefreshAlbumList(GalleryAlbum photoAlbum)
        {
            // Adds the album to the list and selects it through the property, so a bound view
            // updates both. The new GalleryAlbum is replaced below.
            this._selectedAlbum = new GalleryAlbum();
            // Contains compares with GalleryAlbum's Equals, so an album already in the list is not
            // added a second time. A null album or a null list skips the add.
            if (photoAlbum != null && this.ListGalleryAlbum != null && !this.ListGalleryAlbum.Contains(photoAlbum))
            {
                this.ListGalleryAlbum.Add(photoAlbum);
            }
            // A null photoAlbum still reaches this line and leaves the selection null. OK will
            // then return without closing until another album is selected.
            this.SelectedAlbum = photoAlbum;
        }
    }
}
