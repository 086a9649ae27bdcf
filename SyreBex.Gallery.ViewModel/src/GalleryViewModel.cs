/*
 * Drives the album sidebar of the gallery window. AlbumInfoList holds, in order, the Pictures and
 * RecentlyUpload rows, a system header with default albums when any exist, the _moreAlbum header,
 * and then user albums with the newest first. AlbumMoveInfoList mirrors AlbumInfoList as the list
 * of move targets. Album records live in ListDBAlbums, keyed by AlbumId, and in the SQLite Album
 * table; InitAlbums and LoadLocalAlbums load them from that table or from paged cloud queries.
 * Static sync, thumbnail and online events update rows and covers later, while commands run an
 * edit state in _albumOperateType that ends in SubmitAlbumInfo or CommiteDeleteAlbum and a sync
 * request.
 */
namespace SyreBex.Gallery.ViewModel
{
    using SyreBex.Common;
    using SyreBex.Common.Enum;
    using SyreBex.Common.Mvvm;
    using SyreBex.Gallery.Model;
    using SyreBex.Global;
    using SyreBex.Interface;
    using SyreBex.Model;
    using SyreBex.Model.ServiceModel;
    using SyreBex.Model.ServiceModel.CloudPhoto;
    using SyreBex.Model.SqlTable.Gallery;
    using SyreBex.Service;
    using SyreBex.Service.OperationLog;
    using SyreBex.Service.Static;
    using SyreBex.Service.Sync;
    using SyreBex.Service.UpDownLoad;
    using SyreBex.Utils;
    using SyreBex.Utils.Helpers;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using RelayCommand = SyreBex.Common.Mvvm.RelayCommand;

    /// <summary>
    /// GalleryListWindow视图模型
    /// </summary>
    public class GalleryViewModel : BindableBase, IDataErrorInfo, IGalleryAlbums
    {
        /// <summary>
        /// Uploaded
        /// </summary>
        public Action<List<OnlyGalleryFile>> Uploaded;

        /// <summary>
        /// 锁
        /// </summary>
        private object _locker = new object();

        /// <summary>
        /// 相册标题
        /// </summary>
        private string _albumTitle = string.Empty;

        /// <summary>
        /// 相册标题是否合法
        /// </summary>
        private bool _isValidated = true;

        /// <summary>
        /// The vertical offset
        /// </summary>
        private double _verticalOffset;

        /// <summary>
        /// The horizontal offset
        /// </summary>
        private double _horizontalOffset;

        /// <summary>
        /// The drag text block
        /// </summary>
        private string _dragTextBlock;

        /// <summary>
        /// The drag pop is open
        /// </summary>
        private bool _dragPopIsOpen;

        /// <summary>
        /// 创建相册失败
        /// </summary>
        public event Action<string> CreateErrorAction;

        /// <summary>
        /// 显示二次确认窗口
        /// </summary>
        public event Action<Action<bool?>> ShowTwiceCommiteWindowAction;

        /// <summary>
        /// 新增相册事件
        /// </summary>
        public event Action AddMoveAlbumAction;

        /// <summary>
        /// ShowSelectAlbumsWindowAction
        /// </summary>
        public event Action ShowSelectAlbumsWindowAction;

        /// <summary>
        /// 上传图片触发
        /// </summary>
        public event Action<string> GalleryUploadAction;

        /// <summary>
        /// UploadToAddedAlbumAction
        /// </summary>
        public event Action<string> UploadToAddedAlbumAction;

        /// <summary>
        /// 列表焦点事件
        /// </summary>
        public event Action<string> ListBoxFocusAction;

        /// <summary>
        /// 打开移动对话框事件
        /// </summary>
        public event Action OpenGalleryMoveDialogAction;

        #region commands

        /// <summary>
        /// Gets or sets the BTN move click command.
        /// </summary>
        public RelayCommand BtnMoveClickCommand { get; set; }

        /// <summary>
        /// Gets or sets the move album list selection changed command.
        /// </summary>
        public RelayCommand<object> MoveAlbumList_SelectionChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets the move commit add album command.
        /// </summary>
        public RelayCommand<object> MoveCommitAddAlbumCommand { get; set; }

        /// <summary>
        /// Gets or sets the move cancel command.
        /// </summary>
        public RelayCommand MoveCancelCommand { get; set; }

        /// <summary>
        /// Gets or sets the add move album command.
        /// </summary>
        public RelayCommand AddMoveAlbumCommand { get; set; }

        /// <summary>
        /// Gets or sets the change module command.
        /// </summary>
        public RelayCommand<PageType> ChangeModuleCommand { get; set; }

        /// <summary>
        /// Gets or sets the rename commit command.
        /// </summary>
        public RelayCommand RenameCommitCommand { get; set; }

        /// <summary>
        /// Gets or sets the rename by context menu commit command.
        /// </summary>
        public RelayCommand RenameByContextMenuCommitCommand { get; set; }

        /// <summary>
        /// Gets or sets the mouse left button down command.
        /// </summary>
        public RelayCommand<object> MouseLeftButtonDownCommand { get; set; }

        /// <summary>
        /// Gets or sets the add album command.
        /// </summary>
        public RelayCommand AddAlbumCommand { get; set; }

        /// <summary>
        /// Gets or sets the album list item ESC key down command.
        /// </summary>
        public RelayCommand AlbumListItemEscKeyDownCommand { get; set; }

        /// <summary>
        /// Gets or sets the delete album command.
        /// </summary>
        public RelayCommand<object> DeleteAlbumCommand { get; set; }

        /// <summary>
        /// Gets or sets the lost focus command.
        /// </summary>
        public RelayCommand<object> LostFocusCommand { get; set; }

        /// <summary>
        /// Gets or sets the list box scroll mouse enter command.
        /// </summary>
        public RelayCommand<object> ListBoxScrollMouseEnterCommand { get; set; }

        /// <summary>
        /// Gets or sets the list box scroll mouse leave command.
        /// </summary>
        public RelayCommand ListBoxScrollMouseLeaveCommand { get; set; }

        /// <summary>
        /// Gets the enter key command.
        /// </summary>
        public RelayCommand<object> EnterKeyCommand { get; private set; }

        /// <summary>
        /// Gets the move album enter key command.
        /// </summary>
        public RelayCommand<object> MoveAlbumEnterKeyCommand { get; private set; }

        /// <summary>
        /// Gets or sets the operate photo command.
        /// </summary>
        public RelayCommand<GalleryOperateType> OperatePhotoCommand { get; set; }

        /// <summary>
        /// Gets or sets the synchronize command.
        /// </summary>
        public RelayCommand SyncCommand { get; set; }

        /// <summary>
        /// Gets or sets the size changed command.
        /// </summary>
        public RelayCommand<double> SizeChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets the move list ESC key down command.
        /// </summary>
        public RelayCommand MoveListEscKeyDownCommand { get; set; }

        /// <summary>
        /// Gets or sets the gallery zoom control ESC key down command.
        /// </summary>
        public RelayCommand GalleryZoomControlEscKeyDownCommand { get; set; }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the AlbumTitle.
        /// </summary>
        public string AlbumTitle
        {
            // Holds an album name that the IDataErrorInfo indexer validates. InitMoveState,
            // MoveAddAlbum and InsertAlbumFromOtherList reset it to an empty string after each
            // use, so the next entry starts blank.
            get => _albumTitle;
            set => SetProperty(ref _albumTitle, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the album title is valid.
        /// </summary>
        public bool IsValidated { get => _isValidated; set => SetProperty(ref _isValidated, value); }

        /// <summary>
        /// Gets or sets the vertical offset.
        /// </summary>
        /// <value>
        /// The vertical offset.
        /// </value>
        public double VerticalOffset
        {
            get => _verticalOffset;
            set => SetProperty(ref _verticalOffset, value);
        }

        /// <summary>
        /// Gets or sets the horizontal offset.
        /// </summary>
        public double HorizontalOffset
        {
            get => _horizontalOffset;
            set => SetProperty(ref _horizontalOffset, value);
        }

        /// <summary>
        /// Gets or sets the drag text block.
        /// </summary>
        public string DragTextBlock
        {
            get => _dragTextBlock;
            set => SetProperty(ref _dragTextBlock, value);
        }

        /// <summary>
        /// Gets or sets the drag pop is open.
        /// </summary>
        public bool DragPopIsOpen
        {
            get => _dragPopIsOpen;
            set => SetProperty(ref _dragPopIsOpen, value);
        }

        /// <summary>
        /// The delete path fill
        /// </summary>
        private Brush _deletePathFill = Application.Current.FindResource("BaseWindowButtonNormalBrush") as SolidColorBrush;

        /// <summary>
        /// Gets or sets the delete path fill.
        /// </summary>
        public Brush DeletePathFill
        {
            // Starts with the normal button brush from application resources. OperatePhoto
            // switches it to the hover brush when delete is invoked. The upload, download, move
            // and recycle fills below work the same way for their own actions; BtnMoveClick sets
            // the move fill.
            get => _deletePathFill;
            set => SetProperty(ref _deletePathFill, value);
        }

        /// <summary>
        /// The move path fill
        /// </summary>
        private Brush _movePathFill = Application.Current.FindResource("BaseWindowButtonNormalBrush") as SolidColorBrush;

        /// <summary>
        /// Gets or sets the move path fill.
        /// </summary>
        public Brush MovePathFill
        {
            get => _movePathFill;
            set => SetProperty(ref _movePathFill, value);
        }

        /// <summary>
        /// The upload path fill
        /// </summary>
        private Brush _uploadPathFill = Application.Current.FindResource("BaseWindowButtonNormalBrush") as SolidColorBrush;

        /// <summary>
        /// Gets or sets the upload path fill.
        /// </summary>
        public Brush UploadPathFill
        {
            get => _uploadPathFill;
            set => SetProperty(ref _uploadPathFill, value);
        }

        /// <summary>
        /// The download path fill
        /// </summary>
        private Brush _downloadPathFill = Application.Current.FindResource("BaseWindowButtonNormalBrush") as SolidColorBrush;

        /// <summary>
        /// Gets or sets the download path fill.
        /// </summary>
        public Brush DownloadPathFill
        {
            get => _downloadPathFill;
            set => SetProperty(ref _downloadPathFill, value);
        }

        /// <summary>
        /// The recycle path fill
        /// </summary>
        private Brush _recyclePathFill = Application.Current.FindResource("BaseWindowButtonNormalBrush") as SolidColorBrush;

        /// <summary>
        /// Gets or sets the recycle path fill.
        /// </summary>
        public Brush RecyclePathFill
        {
            get => _recyclePathFill;
            set => SetProperty(ref _recyclePathFill, value);
        }
        /// <summary>
        /// The gallery allow drop
        /// </summary>
        private bool _galleryAllowDrop = true;

        /// <summary>
        /// Gets or sets a value indicating whether [gallery allow drop].
        /// </summary>
        public bool GalleryAllowDrop
        {
            // ChangeSelectAlbum sets this back to true on every call, so anything that turns
            // dropping off has to do so after the album selection has been made.
            get => _galleryAllowDrop;
            set => SetProperty(ref _galleryAllowDrop, value);
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        [Description("Test-Property")]
        public string Error => string.Empty;

        #region Implementation of IDataErrorInfo

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            // WPF reads this indexer through IDataErrorInfo whenever it wants the error text for a
            // bound property. Each read therefore also rewrites IsValidated as a side effect.
            get
            {
                // Only the AlbumTitle column is checked. Any other column yields null, which WPF
                // treats the same as no error.
                if (columnName == "AlbumTitle")
                {
                    var validationMessage = string.Empty;
                    IsValidated = true;
                    // The forbidden characters are written space-separated, and the loop skips the
                    // spaces. Spaces inside a title therefore stay allowed, and only the quote,
                    // dot, both slashes, colon, asterisk, question mark, angle brackets, pipe, and
                    // square and curly brackets fail.
                    var ordinaryChars = " \" . \\ / : * ? < > | [ ] { }";
                    //Check for blank space
                    for (var i = 0; i < ordinaryChars.Length; i++)
                    {
                        var perChar = ordinaryChars[i];
                        // The first forbidden character found stops the scan. For example,
                        // "Trip?2020" hits '?', returns the notice followed by the character list,
                        // and sets IsValidated to false. "Trip 2020" passes with an empty message.
                        if (AlbumTitle.Contains(perChar) && perChar != ' ')
                        {
                            validationMessage = Application.Current.FindResource("AddAlbum_Notice") as string +
                                                " \" . \\ / : * ? < > | [ ] { }";
                            // IsValidated is reset to true at the start of each check and only set
                            // to false here.
                            IsValidated = false;
                            break;
                        }
                    }

                    // An empty string means the title is valid. The same character set is stripped
                    // by VertifyAlbumNameIllegal when a name is actually submitted, so this check
                    // only warns and does not block.
                    return validationMessage;
                }

                return null;
            }
        }
        #endregion

        /// <summary>
        /// 相册文件夹信息集合，MoveList的数据源
        /// </summary>
        public ObservableCollection<GalleryAlbum> _albumMoveInfoList;
        /// <summary>
        /// _defaultAlbumsList
        /// </summary>
        public List<GalleryAlbum> _defaultAlbumsList;

        /// <summary>
        /// Gets or sets the album move information list.
        /// </summary>
        public ObservableCollection<GalleryAlbum> AlbumMoveInfoList
        {
            // The lock covers only reading and replacing the collection reference. Inserts and
            // removals on the collection itself happen outside it, mostly on the dispatcher
            // through DispatcherHelper.
            get
            {
                lock (_locker)
                    return _albumMoveInfoList;
            }
            set
            {
                lock (_locker)
                    SetProperty(ref _albumMoveInfoList, value);
            }
        }

        /// <summary>
        /// DefaultAlbums
        /// </summary>
        private List<GalleryAlbum> DefaultAlbums
        {
            // Private list of the default system album rows collected by
            // InsertDefaultAlbumInOrder. It includes rows matched by lpath, which
            // InsertDefaultAlbum removes again from the main list; LoadAlbumMoveInfoList uses this
            // list to put those rows into the move list. LoadLocalAlbums replaces it with a new
            // empty list on each full load.
            get
            {
                lock (_locker)
                    return _defaultAlbumsList;
            }
            set
            {
                lock (_locker)
                    SetProperty(ref _defaultAlbumsList, value);
            }
        }

        /// <summary>
        ///  选择的要移动到相册
        /// </summary>
        private GalleryAlbum _selectedMoveAlbum;

        /// <summary>
        ///  new one
        /// </summary>
        /// <value>The selected move album.</value>
        public GalleryAlbum SelectedMoveAlbum
        {
            // Target album chosen in the move list. MoveAlbumList_SelectionChanged moves the
            // selected photos into it, and InitMoveState sets it back to null so the next popup
            // starts with nothing chosen.
            get => _selectedMoveAlbum;
            set => SetProperty(ref _selectedMoveAlbum, value);
        }

        /// <summary>
        /// 移动框中新增的相册
        /// </summary>
        private GalleryAlbum _addAlbumItem;

        /// <summary>
        /// new one
        /// </summary>
        /// <value>The add album item.</value>
        public GalleryAlbum AddAlbumItem
        {
            // Placeholder row created by InsertAlbumItem while a new album name is being typed.
            // EditAlbumInfoLostFocus swaps it for the real row, and CancelInsertAlbum removes it.
            get => _addAlbumItem;
            set => SetProperty(ref _addAlbumItem, value);
        }

        /// <summary>
        /// 是否选中相应
        /// </summary>
        private bool _isSelectPhotos;

        /// <summary>
        /// Gets or sets a value indicating whether [is select photos].
        /// </summary>
        public bool IsSelectPhotos
        {
            get => _isSelectPhotos;
            set => SetProperty(ref _isSelectPhotos, value);
        }

        /// <summary>
        /// The current position
        /// </summary>
        private double _currentPosion = 3.0;

        /// <summary>
        /// Gets or sets the current position.
        /// </summary>
        public double CurrentPosion
        {
            get => _currentPosion;
            set => SetProperty(ref _currentPosion, value);
        }

        /// <summary>
        /// The gallery list width
        /// </summary>
        private double _galleryListWidth = 200;

        /// <summary>
        /// Gets or sets the width of the gallery list.
        /// </summary>
        public double GalleryListWidth
        {
            // Width of the album list column. SizeChanged sets it to 180, 200 or 240 depending on
            // the window width, and the default of 200 matches the middle band.
            get => _galleryListWidth;
            set => SetProperty(ref _galleryListWidth, value);
        }
        /// <summary>
        /// 相册文件夹信息集合，AlbumList的数据源
        /// </summary>
        public ObservableCollection<GalleryAlbum> _albumInfoList;

        /// <summary>
        /// Gets or sets the albums.
        /// </summary>
        public ObservableCollection<GalleryAlbum> AlbumInfoList
        {
            // Main list source. Other methods in this class compute insert positions relative to
            // _moreAlbum, using its index plus one for user rows. That header row therefore has to
            // stay in the list for user albums to land after it.
            get
            {
                lock (_locker)
                    return _albumInfoList;
            }
            set
            {
                lock (_locker)
                    SetProperty(ref _albumInfoList, value);
            }
        }

        /// <summary>
        /// The last selected album
        /// </summary>
        private GalleryAlbum _lastSelectedAlbum;
        /// <summary>
        /// Gets or sets the last selected album.
        /// </summary>
        public GalleryAlbum LastSelectedAlbum
        {
            // Row that currently carries the selection highlight. MouseLeftButtonDown falls back
            // to it when a header row is clicked, and InitAlbumStatus clears its IsSelectedItem
            // flag before a new row is highlighted.
            get => _lastSelectedAlbum;
            set => SetProperty(ref _lastSelectedAlbum, value);
        }
        /// <summary>
        /// 选项信息集合
        /// </summary>
        private GalleryAlbum _selectedAlbum;

        /// <summary>
        /// Gets or sets the option SelectedInfo.
        /// </summary>
        public GalleryAlbum SelectedAlbum
        {
            // Album whose photos are shown. InitAlbums sets it to the Pictures row. The rename,
            // delete, move, status and logging methods all act on whichever row it holds at the
            // time they run.
            get => _selectedAlbum;
            set => SetProperty(ref _selectedAlbum, value);
        }

        /// <summary>
        /// 相册列表 滚动条
        /// </summary>
        private ScrollBarVisibility _verticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        /// <summary>
        /// Gets or sets the vertical scroll bar visibility.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            // Hidden by default. ListBoxScrollMouseEnter shows it only when the summed row heights
            // exceed the viewport height, and ListBoxScrollMouseLeave hides it again.
            get => _verticalScrollBarVisibility;
            set => SetProperty(ref _verticalScrollBarVisibility, value);
        }
        /// <summary>
        /// 打开窗口
        /// </summary>
        private bool _isOpenPopup;

        /// <summary>
        /// Gets or sets a value indicating whether [is open popup].
        /// </summary>
        public bool IsOpenPopup
        {
            // Open state of the move popup. MoveAddAlbum sets it to false and then true to reopen
            // the popup when a typed name is rejected.
            get => _isOpenPopup;
            set => SetProperty(ref _isOpenPopup, value);
        }

        /// <summary>
        /// 展示移动的相册列表，或者新建相册页面
        /// </summary>
        private Visibility _showMovePhotoList;

        /// <summary>
        /// Gets or sets the show move photo list.
        /// </summary>
        public Visibility ShowMovePhotoList
        {
            get => _showMovePhotoList;
            set
            {
                SetProperty(ref _showMovePhotoList, value);
                // The two flags are kept opposite: showing the move list hides the add-album form,
                // and hiding the list shows the form. Callers therefore only set this one
                // property.
                ShowMoveAddAlbum = value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// The show move add album
        /// </summary>
        private Visibility _showMoveAddAlbum = Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the show move add album.
        /// </summary>
        public Visibility ShowMoveAddAlbum
        {
            get => _showMoveAddAlbum;
            set => SetProperty(ref _showMoveAddAlbum, value);
        }

        /// <summary>
        /// 弹出窗口新增相册的 相册名称
        /// </summary>
        private string _addAlbumTitle = "";

        /// <summary>
        /// Gets or sets the add album title.
        /// </summary>
        public string AddAlbumTitle
        {
            get => _addAlbumTitle;
            set => SetProperty(ref _addAlbumTitle, value);
        }

        /// <summary>
        /// 相册模块是否可点击事件
        /// </summary>
        private bool _isModuleCanClick = true;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is module can click.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is module can click; otherwise, <c>false</c>.
        /// </value>
        public bool IsModuleCanClick
        {
            get => _isModuleCanClick;
            set => SetProperty(ref _isModuleCanClick, value);
        }
        /// <summary>
        /// 该字段作为Gallery维持Recycle可操作按钮使用
        /// </summary>
        private bool _operateButtonIsEnabled = true;

        /// <summary>
        /// Gets or sets a value indicating whether [operate button is enabled].
        /// </summary>
        public bool OperateButtonIsEnabled
        {
            // Set only by HasOrNoPicturesStatus, which passes whether the shown album has
            // pictures. The operate buttons bound to it follow that value.
            get => _operateButtonIsEnabled;
            set => SetProperty(ref _operateButtonIsEnabled, value);
        }
        /// <summary>
        /// 相册集合
        /// </summary>
        private Dictionary<string, Album> _listDBAlbums = new Dictionary<string, Album>();

        /// <summary>
        /// Gets or sets the list database albums.
        /// </summary>
        /// <value>
        /// The albums.
        /// </value>
        public Dictionary<string, Album> ListDBAlbums
        {
            // Every album record known locally, keyed by AlbumId, including records whose IsDelete
            // is not 0 and that are hidden from the list. Renames, deletes and restores in this
            // class change these objects in place and then write them back with UpdateObject.
            // VertifyCreate checks for duplicate names against this dictionary.
            get => _listDBAlbums;
            set => SetProperty(ref _listDBAlbums, value);
        }
        /// <summary>
        /// 可点击删除按钮
        /// </summary>
        private bool _deleteIsEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether [delete is enabled].
        /// </summary>
        public bool DeleteIsEnabled
        {
            // InitToolButtonStatus resets the delete, download and move flags to false.
            // CanDownloadMoveGallery then sets them from the photo selection, or
            // DetailOrContinuousToolStatus sets them in the detail and continuous views.
            get => _deleteIsEnabled;
            set => SetProperty(ref _deleteIsEnabled, value);
        }

        /// <summary>
        /// 可点击下载按钮
        /// </summary>
        private bool _downloadIsEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether [download is enabled].
        /// </summary>
        public bool DownloadIsEnabled
        {
            get => _downloadIsEnabled;
            set => SetProperty(ref _downloadIsEnabled, value);
        }

        /// <summary>
        /// 可点击移动按钮
        /// </summary>
        private bool _moveIsEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether [move is enabled].
        /// </summary>
        public bool MoveIsEnabled
        {
            get => _moveIsEnabled;
            set => SetProperty(ref _moveIsEnabled, value);
        }

        /// <summary>
        /// 详情、连贯界面状态
        /// </summary>
        private Visibility _detailZoomVisibility = Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the detail zoom visibility.
        /// </summary>
        /// <value>
        /// The detail zoom visibility.
        /// </value>
        public Visibility DetailZoomVisibility
        {
            get => _detailZoomVisibility;
            set
            {
                SetProperty(ref _detailZoomVisibility, value);
                // InitGalleryDetailZoomStatus runs every time Visible is assigned, even when the
                // value was already Visible, because the call follows SetProperty without looking
                // at its result.
                if (value == Visibility.Visible)
                {
                    AppManager.Instance.GalleryZoom.InitGalleryDetailZoomStatus();
                }
            }
        }

        /// <summary>
        /// 系统相册，最近上传时，是否下载全部显示
        /// </summary>
        private Visibility _downloadAllVisibility;

        /// <summary>
        /// Gets or sets the download all visibility.
        /// </summary>
        public Visibility DownloadAllVisibility
        {
            // Only ShowDownloadAll sets this. It becomes Visible only when the Pictures row is
            // selected and the caller asks for the gallery status.
            get => _downloadAllVisibility;
            set => SetProperty(ref _downloadAllVisibility, value);
        }

        /// <summary>
        /// 下载全部是否可用
        /// </summary>
        private bool _downloadAllIsEnable = true;

        /// <summary>
        /// Gets or sets a value indicating whether [download all is enable].
        /// </summary>
        /// <value>
        /// <c>true</c> if [download all is enable]; otherwise, <c>false</c>.
        /// </value>
        public bool DownloadAllIsEnable
        {
            get => _downloadAllIsEnable;
            set => SetProperty(ref _downloadAllIsEnable, value);
        }

        /// <summary>
        /// 上传按钮是否可点击
        /// </summary>
        private bool _uploadIsEnabled = true;

        /// <summary>
        /// Gets or sets a value indicating whether [upload is enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [upload is enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool UploadIsEnabled
        {
            // Turned off while a new album row is being named (InsertAlbumItem) and in the detail
            // or continuous views. CancelInsertAlbum and InitToolButtonStatus turn it back on.
            get => _uploadIsEnabled;
            set => SetProperty(ref _uploadIsEnabled, value);
        }

        /// <summary>
        /// 当前相册界面状态
        /// </summary>
        private CurrentGalleryStatus _currentGalleryStatus;
        /// <summary>
        /// Gets or sets the current Gallery status.
        /// </summary>
        /// <value>
        /// The current Gallery status.
        /// </value>
        public CurrentGalleryStatus CurrentGalleryStatus
        {
            // Copy of the photo view state that GalleryGoToNextOrBackStep sets.
            // CanDownloadMoveGallery ignores selection changes while this is Detail.
            get => _currentGalleryStatus;
            set => SetProperty(ref _currentGalleryStatus, value);
        }
        /// <summary>
        /// The gallery user control view model
        /// </summary>
        private GalleryUserControlViewModel _galleryUserControlViewModel;

        /// <summary>
        /// Gets or sets the gallery user control view model.
        /// </summary>
        public GalleryUserControlViewModel GalleryUserControlViewModel
        {
            // Must be assigned before InitAlbums runs, because InitAlbums subscribes to its
            // cover-image action. Selection changes, deletion, Esc handling and sync refreshes
            // also call into it.
            get => _galleryUserControlViewModel;
            set => SetProperty(ref _galleryUserControlViewModel, value);
        }

        /// <summary>
        /// 提示相册试用期剩余天数
        /// </summary>
        private string _galleryEnableInfo;

        /// <summary>
        /// Gets or sets the gallery enable information.
        /// </summary>
        /// <value>
        /// The gallery enable information.
        /// </value>
        public string GalleryEnableInfo
        {
            // Formatted by AlbumStatusChange from a resource string and the remaining day count.
            // It is shown only while EnableInfoVisibility is Visible.
            get => _galleryEnableInfo;
            set => SetProperty(ref _galleryEnableInfo, value);
        }

        /// <summary>
        /// The enable information visibility
        /// </summary>
        private Visibility _enableInfoVisibility = Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the enable information visibility.
        /// </summary>
        /// <value>
        /// The enable information visibility.
        /// </value>
        public Visibility EnableInfoVisibility { get => _enableInfoVisibility; set => SetProperty(ref _enableInfoVisibility, value); }

        #endregion

        /// <summary>
        /// The more album
        /// </summary>
        private GalleryAlbum _moreAlbum;
        /// <summary>
        /// The delete album
        /// </summary>
        private GalleryAlbum _deleteAlbum;

        /// <summary>
        /// The is initiative
        /// </summary>
        private bool _isInitiative;

        /// <summary>
        /// The picture gallery album
        /// </summary>
        private GalleryAlbum pictureGalleryAlbum;

        /// <summary>
        /// The recently upload gallery album
        /// </summary>
        private GalleryAlbum RecentlyUploadGalleryAlbum;

        /// <summary>
        /// The system gallery type item
        /// </summary>
        private GalleryAlbum systemGalleryTypeItem;

        /// <summary>
        /// The operate type
        /// </summary>
        private OperateType? operateType;

        /// <summary>
        /// The album operate type
        /// </summary>
        public AlbumOperateType _albumOperateType;
        /// <summary>
        /// The is submit
        /// </summary>
        private bool _isSubmit;

        /// <summary>
        /// The old album operate type
        /// </summary>
        private AlbumOperateType oldAlbumOperateType = AlbumOperateType.Normal;

        /// <summary>
        /// The is change to last selected
        /// </summary>
        private bool isChangeToLastSelected;

        /// <summary>
        /// Default album icon geometry. It is given to rows built directly with an object
        /// initializer, such as new and restored user albums, instead of rows built through
        /// AssignAlbumInfo.
        /// </summary>
        private Geometry defalutImage = Application.Current.FindResource("Svg_DefaultAlbum_Image") as Geometry;
        /// <summary>
        /// AlbumId of the row whose name editor RenameCommit opened. InitSelectAlbumStatus uses it
        /// to close that editor even when the selection has moved, and then clears it.
        /// </summary>
        private string _editAlbumId = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="GalleryViewModel" /> class.
        /// </summary>
        public GalleryViewModel()
        {
            // Each command maps a view gesture to one handler, and some handlers are shared. Enter
            // in the album editor and losing focus both call EditAlbumInfoLostFocus, and Esc in
            // the move list calls MoveCancel, the same handler as the cancel button.
            ChangeModuleCommand = new RelayCommand<PageType>(ChangeModule);
            RenameCommitCommand = new RelayCommand(RenameCommit);
            RenameByContextMenuCommitCommand = new RelayCommand(RenameByContextMenuCommit);
            ListBoxScrollMouseEnterCommand = new RelayCommand<object>(ListBoxScrollMouseEnter);
            ListBoxScrollMouseLeaveCommand = new RelayCommand(ListBoxScrollMouseLeave);
            LostFocusCommand = new RelayCommand<object>(EditAlbumInfoLostFocus);
            AddAlbumCommand = new RelayCommand(InsertAlbumItem);
            DeleteAlbumCommand = new RelayCommand<object>(DeleteAlbumAction);
            EnterKeyCommand = new RelayCommand<object>(EditAlbumInfoLostFocus);
            MouseLeftButtonDownCommand = new RelayCommand<object>(MouseLeftButtonDown);
            MoveAlbumList_SelectionChangedCommand = new RelayCommand<object>(MoveAlbumList_SelectionChanged);
            OperatePhotoCommand = new RelayCommand<GalleryOperateType>(OperatePhoto);
            BtnMoveClickCommand = new RelayCommand(BtnMoveClick);
            MoveCommitAddAlbumCommand = new RelayCommand<object>(MoveCommitAddAlbum);
            MoveCancelCommand = new RelayCommand(MoveCancel);
            AddMoveAlbumCommand = new RelayCommand(AddMoveAlbum);
            MoveAlbumEnterKeyCommand = new RelayCommand<object>(MoveAlbumEnterKey);
            SyncCommand = new RelayCommand(SyncGallery);
            SizeChangedCommand = new RelayCommand<double>(SizeChanged);
            AlbumListItemEscKeyDownCommand = new RelayCommand(AlbumListItemEscKeyDown);
            MoveListEscKeyDownCommand = new RelayCommand(MoveCancel);
            GalleryZoomControlEscKeyDownCommand = new RelayCommand(GalleryZoomControlEscKeyDown);

            // All three thumbnail events share one handler, which reloads a cover image whose file
            // id matches. These are static events, so they keep this instance referenced for as
            // long as the subscriptions remain.
            DownloadThumbnailHelper.HasDownLoadEvent += DownloadThumbnailHelper_HasDownLoadEvent;
            DownloadThumbnailHelper.HasCreatedEvent += DownloadThumbnailHelper_HasDownLoadEvent;
            DownloadThumbnailHelper.HasThumbRotated += DownloadThumbnailHelper_HasDownLoadEvent;
            // HasUpdate delivers album and file changes from sync. RemoveUpdateEvent detaches only
            // this subscription.
            SyncHelper.HasUpdate += SyncHelper_HasUpdate;
            // The online notification leads to a cloud reload of albums, but only when the local
            // Album table has no rows.
            DataTimingCheck.OnLine += DataTimingCheck_OnLine;
            // Lets the upload service ask through Instance_AlbumHasSync whether an album record
            // still has a pending Operation mark.
            SyncUploadFiles.Instance.AlbumHasSync += Instance_AlbumHasSync;

            // The messenger key triggers ChangeLang, which retitles rows from the current
            // resources.
            Messenger.Instance().Register("LoadingAlbumPageCommand", ChangeLang);

            // The handler is subscribed first and then applied once to the current values. The
            // trial notice is therefore correct from construction and stays current afterwards.
            ShareData.AlbumStatusChange += AlbumStatusChange;
            AlbumStatusChange(ShareData.AlbumRemainDay, ShareData.AlbumsStatus);
        }
        /// <summary>
        /// Albums the state of the status change.
        /// </summary>
        /// <param name="remainDay">The remain day.</param>
        /// <param name="AlbumsStatus">The albums status.</param>
        public void AlbumStatusChange(int remainDay, int AlbumsStatus)
        {
            // A status of 0 hides the notice. Any other status shows it, with the remaining days
            // formatted into the resource text; for example, 5 fills the text's first placeholder
            // with "5".
            if (AlbumsStatus == 0)
            {
                EnableInfoVisibility = Visibility.Collapsed;
            }
            else
            {
                EnableInfoVisibility = Visibility.Visible;
                GalleryEnableInfo = string.Format(Application.Current.FindResource("Gallery_EnableInfo") as string, remainDay.ToString());
            }
        }
        /// <summary>
        /// Galleries the zoom control ESC key down.
        /// </summary>
        private void GalleryZoomControlEscKeyDown()
        {
            // Esc in the zoom view clears the photo selection in the photo area.
            this.GalleryUserControlViewModel.CancelGallerySelect();
        }
        /// <summary>
        /// Instance_s the album has sync.
        /// </summary>
        /// <param name="albumId">The album identifier.</param>
        /// <returns></returns>
        private bool Instance_AlbumHasSync(string albumId)
        {
            // Returns true only for known albums whose Operation is not "0". A null Operation also
            // returns true, since "0".Equals(null) is false. Unknown ids return false.
            return ListDBAlbums.ContainsKey(albumId) && !"0".Equals(ListDBAlbums[albumId].Operation);
        }
        /// <summary>
        /// Galleries the synchronize.
        /// </summary>
        private async void SyncGallery()
        {
            // The download sync runs on a worker thread. After it finishes, InitAlbums rebuilds
            // the album list from scratch.
            await Task.Run(() => SyncHelper.Sync(SyncType.Download));
            await InitAlbums();
        }

        /// <summary>
        /// Called when [size changed] [the actual with].
        /// </summary>
        /// <param name="actualWith">The actual with.</param>
        private void SizeChanged(double actualWith)
        {
            // Three bands of window width. For example, 900 gives 180; anything from 1000 to 1400
            // inclusive, such as 1200, gives 200; and anything above 1400, such as 1500, gives
            // 240.
            if (actualWith < 1000)
            {
                GalleryListWidth = 180;
            }
            else if (actualWith >= 1000 && actualWith <= 1400)
            {
                GalleryListWidth = 200;
            }
            else
            {
                GalleryListWidth = 240;
            }
        }

        #region 方法

        /// <summary>
        /// 初始化相册列表
        /// </summary>
        public async Task InitAlbums()
        {
            // Rebuilds the list from scratch. Calling it again, as SyncGallery does, replaces the
            // old rows and the AlbumInfoList reference.
            LogHelper.WriteBeginTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums, GetType().Name, "InitAlbums", "Init albums");
            BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                    { "InitAlbums","Init albums Begin" }
                });
            // Lets the photo area report a new cover candidate for the selected album through
            // ChangeAlbumRefreshAlbumCoverImage.
            GalleryUserControlViewModel.ChangeAlbumRefreshAlbumCoverImageAction += ChangeAlbumRefreshAlbumCoverImage;
            // The Pictures and RecentlyUpload rows use their enum names as AlbumId, ItemType 2 and
            // an empty lpath. They count as system rows, but SetAlbumCoverImage does not skip them
            // by lpath.
            pictureGalleryAlbum = AssignAlbumInfo(Application.Current.FindResource("Album_Pictures").ToString(), DefaultSystemAlbumType.Pictures.ToString(), 2, string.Empty);
            AlbumInfoList = new ObservableCollection<GalleryAlbum> { pictureGalleryAlbum };
            // Clearing the header reference lets the next default album insert create a fresh
            // system header row in the new list.
            systemGalleryTypeItem = null;

            RecentlyUploadGalleryAlbum = AssignAlbumInfo(Application.Current.FindResource("Album_RecentlyUpload").ToString(), DefaultSystemAlbumType.RecentlyUpload.ToString(), 2, string.Empty);
            AlbumInfoList.Add(RecentlyUploadGalleryAlbum);

            // Selection starts on Pictures. LastSelectedAlbum is set to the same row so the first
            // header click can fall back to it.
            SelectedAlbum = pictureGalleryAlbum;
            LastSelectedAlbum = SelectedAlbum;
            _albumOperateType = AlbumOperateType.Normal;
            // The more-albums header uses ItemType 0, an empty AlbumId and the add icon on its
            // right. Index 2 places it after the two fixed rows, and it later serves as the anchor
            // for user album inserts.
            _moreAlbum = AssignAlbumInfo(Application.Current.FindResource("GalleryWindowLeft_MoreAlbum").ToString(), string.Empty, 0, string.Empty, null, "Svg_Album_Add", Visibility.Collapsed);
            _moreAlbum.ShowRightImg = Visibility.Visible;
            _moreAlbum.DefaultImageSvgSource = null;
            _moreAlbum.ShowAlbumTypeHeader = Visibility.Visible;
            _moreAlbum.ItemType = 0;
            AlbumInfoList.Insert(2, _moreAlbum);

            // Default and user albums are filled in after the fixed rows exist, because the load
            // positions rows relative to _moreAlbum and Pictures.
            await LoadLocalAlbums();


            LogHelper.WriteEndTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums, GetType().Name, "InitAlbums", "Init albums");
            BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                { "InitAlbums","Init albums End" }
            });
        }

        /// <summary>
        /// Datas the timing check on line.
        /// </summary>
        private void DataTimingCheck_OnLine()
        {
            // A thread-pool thread installs a dispatcher synchronization context and calls Send.
            // Send runs the reload on the UI thread and blocks the pool thread until the delegate
            // returns, which happens at the first await in LoadLocalAlbums.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
             {
                 System.Threading.SynchronizationContext.SetSynchronizationContext(
                          new System.Windows.Threading.DispatcherSynchronizationContext(
                          System.Windows.Application.Current.Dispatcher));
                 System.Threading.SynchronizationContext.Current.Send(pl =>
                 {
                     // With checkOnLine true, the reload only acts when the local Album table has
                     // no rows.
                     LoadLocalAlbums(true);
                 }, null);
             });
        }



        /// <summary>
        /// Handles the HasUpdate event of the SyncHelper control.
        /// </summary>
        /// <param name="dicAlbums">The dic albums.</param>
        /// <param name="fileInfos">The file infos.</param>
        private void SyncHelper_HasUpdate(Dictionary<Album, int> dicAlbums, List<SyreBex.Model.ServiceModel.FileInfo> fileInfos)
        {
            // Only logging happens here. The counts are recorded before any change is applied.
            if (dicAlbums != null)
            {
                LogHelper.WriteBeginTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                    GetType().Name, "SyncHelper_HasUpdate", "Update album list after receiving syncAlbumCount:" + dicAlbums.Count());
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                    { "SyncHelper_HasUpdate","Update album list after receiving syncAlbumCount:" + dicAlbums.Count() }
                });
            }
            if (fileInfos != null)
            {
                LogHelper.WriteBeginTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                    GetType().Name, "SyncHelper_HasUpdate", "Update album list after receiving syncfileCount:" + fileInfos.Count());
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                    { "SyncHelper_HasUpdate","Update album list after receiving syncfileCount:" + fileInfos.Count()}
                });
            }
            try
            {
                // The int value for each album selects the change. 1 inserts a missing row, 2
                // retitles an existing row that passes the guards below, and 3 removes the row
                // through DeleteDisplayAlbum. Any other value does nothing.
                if (dicAlbums != null && dicAlbums.Count > 0)
                {
                    foreach (var album in dicAlbums.Keys)
                    {
                        try
                        {
                            var dbAlbum = album;
                            var hasUpdate = dicAlbums[dbAlbum];
                            switch (hasUpdate)
                            {
                                case 1:

                                    // Albums that are already listed are skipped, so a repeated
                                    // insert notification leaves the list unchanged.
                                    if (AlbumInfoList.FirstOrDefault(t => t.AlbumId.Equals(dbAlbum.AlbumId)) !=
                                        null)
                                    {
                                        break;
                                    }
                                    var strAlbumName = dbAlbum.AlbumId;
                                    var strAlbumLpath = dbAlbum.Lpath;
                                    var strAlbumTitle = string.Empty;
                                    GalleryAlbum model = null;
                                    // An album whose id is a default system id takes its title
                                    // from the Album_<id> resource. It goes into the default
                                    // section at the position InsertDefaultAlbumInOrder returns.
                                    if (GlobalConstDescription.DEFAULTSYSTEMALBUMIDS.Contains(strAlbumName))
                                    {
                                        strAlbumTitle = Application.Current.FindResource("Album_" + strAlbumName).ToString();
                                        model = AssignAlbumInfo(strAlbumTitle, strAlbumName, 2, album.Lpath, null, "Svg_DefaultAlbum_" + strAlbumName);
                                        if (GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH.ContainsKey(dbAlbum.AlbumId))
                                        {
                                            var defaultSystemAlbumType =
                                                GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH[strAlbumName];
                                            model.DefaultSystemAlbumType = defaultSystemAlbumType;
                                            InsertDefaultAlbum(defaultSystemAlbumType,
                                                InsertDefaultAlbumInOrder(model, strAlbumName), model);
                                        }
                                    }
                                    else if (GlobalConstDescription.DEFAULTSYSTEMALBUMLPATHS.Contains(strAlbumLpath))
                                    {
                                        // An album matched by lpath instead of id uses the
                                        // Album_<lpath> resource. InsertDefaultAlbum inserts such
                                        // albums and at once removes them from the main list, so
                                        // they remain only in DefaultAlbums.
                                        strAlbumTitle =
                                            Application.Current.FindResource("Album_" + strAlbumLpath) as string;
                                        model = AssignAlbumInfo(strAlbumTitle, album.AlbumId, 2, album.Lpath, null, "Svg_DefaultAlbum_" + strAlbumLpath);
                                        if (GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH.ContainsKey(strAlbumLpath))
                                        {
                                            var defaultSystemAlbumType =
                                                GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH[strAlbumLpath];
                                            model.DefaultSystemAlbumType = defaultSystemAlbumType;
                                            InsertDefaultAlbum(defaultSystemAlbumType,
                                                InsertDefaultAlbumInOrder(model, strAlbumLpath), model);
                                        }
                                    }
                                    else
                                    {
                                        // User rows are kept newest first. The new row goes in
                                        // front of the first user row that has a positive
                                        // CreateTime no newer than its own. With rows created at
                                        // 50, 40 and 30 and a new one at 35, the new row takes the
                                        // index of the 30 row.
                                        var lastCommonAlbum = AlbumInfoList.Where(t => t.ItemType == 1).FirstOrDefault(t => t.CreateTime <= dbAlbum.CreateTime && t.CreateTime > 0);
                                        var insertIndex = 0;
                                        if (lastCommonAlbum != null)
                                        {
                                            insertIndex = AlbumInfoList.IndexOf(lastCommonAlbum);
                                        }
                                        else if (AlbumInfoList.Where(t => t.ItemType == 1).Count() < 1)
                                        {
                                            // With no user rows at all, the row goes right after
                                            // _moreAlbum.
                                            insertIndex = AlbumInfoList.IndexOf(_moreAlbum) + 1;
                                        }
                                        else
                                        {
                                            // User rows exist, but all are newer or lack a
                                            // positive CreateTime, so the row is appended at the
                                            // end.
                                            insertIndex = AlbumInfoList.Count();
                                        }
                                        // The insert runs synchronously on the UI dispatcher. The
                                        // index was computed above, outside the dispatcher call.
                                        DispatcherHelper.RunSync(new Action(() =>
                                        {
                                            var galleryAlbum = AssignAlbumInfo(dbAlbum.AlbumName, dbAlbum.AlbumId, 1, dbAlbum.Lpath, album);
                                            LogHelper.WriteBeginTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                                                GetType().Name, "SyncHelper_HasUpdate", "Add album and AlbumId:" + galleryAlbum.AlbumId + " from sync");
                                            BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                                                    { "SyncHelper_HasUpdate", "Add album and AlbumId:" + galleryAlbum.AlbumId + " from sync" }
                                                });
                                            AlbumInfoList.Insert(insertIndex, galleryAlbum);
                                        }));
                                    }

                                    // A known record that was marked deleted is revived by
                                    // resetting IsDelete to 0 rather than being replaced.
                                    if (!ListDBAlbums.ContainsKey(album.AlbumId))
                                    {
                                        ListDBAlbums.Add(album.AlbumId, album);
                                    }
                                    else
                                    {
                                        ListDBAlbums[album.AlbumId].IsDelete = 0;
                                    }

                                    break;

                                case 2:
                                    var galleryAlbum1 =
                                        AlbumInfoList.FirstOrDefault(t => t.AlbumId.Equals(dbAlbum.AlbumId));

                                    // Only some rows are retitled. An lpath is required, and
                                    // AlbumType must be "3", or "0" with an lpath containing
                                    // /Pictures/PC. Default lpaths, unlisted rows and phone albums
                                    // are then left alone.
                                    if (dbAlbum.Lpath == null)
                                    {
                                        break;
                                    }

                                    if (!dbAlbum.AlbumType.Equals("3") &&
                                        (!dbAlbum.AlbumType.Equals("0") || !dbAlbum.Lpath.Contains("/Pictures/PC")))
                                        break;
                                    if (GlobalConstDescription.DEFAULTSYSTEMALBUMLPATHS.Contains(dbAlbum.Lpath))
                                    {
                                        break;
                                    }
                                    // A row that is not listed cannot be retitled here. Rows are
                                    // added only through value 1.
                                    if (galleryAlbum1 == null)
                                    {
                                        break;
                                    }
                                    // Phone albums keep the resource title that AssignAlbumInfo
                                    // gave them.
                                    if (GlobalConstDescription.DICPHONEALBUMLPATHS.Contains(dbAlbum.Lpath))
                                    {
                                        break;
                                    }
                                    // A renamable phone album whose synced name contains a dot
                                    // keeps its resource title instead of taking the synced name.
                                    if (GlobalConstDescription.DICPHONEALBUMLPATHSCANRENAME.Contains(dbAlbum.Lpath) && dbAlbum.AlbumName.Contains('.'))
                                    {
                                        break;
                                    }

                                    // The row is looked up twice and gets the same sanitized title
                                    // both times. Only the second lookup is logged.
                                    galleryAlbum1.AlbumTitle = VertifyAlbumNameIllegal(dbAlbum.AlbumName);
                                    var galleryAlbum2 =
                                        AlbumInfoList.FirstOrDefault(t => t.AlbumId.Equals(dbAlbum.AlbumId));
                                    if (galleryAlbum2 != null)
                                    {
                                        galleryAlbum2.AlbumTitle = VertifyAlbumNameIllegal(dbAlbum.AlbumName);
                                        LogHelper.WriteBeginTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                                            GetType().Name, "SyncHelper_HasUpdate", "Update album by sync" + galleryAlbum2.AlbumId);
                                        BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                                            { "SyncHelper_HasUpdate","Update albumby sync" + galleryAlbum2.AlbumId }
                                        });
                                    }

                                    // The record is replaced by the synced object only when its id
                                    // is already known. Unknown ids are not added here.
                                    if (ListDBAlbums.ContainsKey(dbAlbum.AlbumId))
                                    {
                                        ListDBAlbums[dbAlbum.AlbumId] = dbAlbum;
                                    }

                                    break;

                                case 3:
                                    LogHelper.WriteBeginTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                                            GetType().Name, "SyncHelper_HasUpdate", "Delete album by sync" + dbAlbum.AlbumId);
                                    BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                                            { "SyncHelper_HasUpdate","Delete albumby sync" + dbAlbum.AlbumId }
                                        });
                                    // Passing false makes DeleteDisplayAlbum mark the record
                                    // instead of deleting the database row, and it keeps the
                                    // album's files.
                                    DeleteDisplayAlbum(dbAlbum.AlbumId, false);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are caught per album, so one bad record does not stop the
                            // others from being applied.
                            LogHelper.WriteErrorLog(ex.Message);
                            BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "SyncHelper_HasUpdate",ex.Message}
                        });
                        }
                    }

                    // The move list is rebuilt once, after all album changes, so it reflects the
                    // inserts, renames and deletes together.
                    LoadAlbumMoveInfoList();
                }

                if (fileInfos != null && fileInfos.Count > 0)
                {
                    var tempAlbums = new List<string>();
                    foreach (var item in fileInfos)
                    {
                        try
                        {
                            // Each album id is checked once, and ids without a listed row are
                            // skipped. The full file list is still handed to the photo area below
                            // either way.
                            if (!tempAlbums.Contains(item.albumId))
                            {
                                var galleryAlbum = AlbumInfoList.FirstOrDefault(t => t.AlbumId == item.albumId);
                                if (galleryAlbum == null)
                                {
                                    continue;
                                }

                                tempAlbums.Add(item.albumId);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex.Message);
                            BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                                    {"SyncHelper_HasUpdate",ex.Message}
                                });
                        }
                    }
                    LogHelper.WriteBeginTraceLog(ModuleType.GalleryApp, UpLogType.SyncFileCount,
                                    GetType().Name, "SyncHelper_HasUpdate", "fileInfos.Count().ToString()");
                    BiLogManager.Instance.OperateLog(UpLogType.SyncFileCount, fileInfos.Count().ToString(), null);
                    // The photo area refreshes its own items from the whole file list, whatever
                    // happened to the album rows.
                    GalleryUserControlViewModel.SyncUpdatedRefresh(fileInfos);
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            {"SyncHelper_HasUpdate", ex.Message}
                        });
            }

            LogHelper.WriteEndTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                                    GetType().Name, "SyncHelper_HasUpdate", "Update album list after receiving sync");
            BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                        { "SyncHelper_HasUpdate","Update album list after receiving sync"}
                    });
        }
        /// <summary>
        /// Removes the update event.
        /// </summary>
        public void RemoveUpdateEvent()
        {
            // Only the HasUpdate handler is removed. The thumbnail, online, album-sync and status
            // subscriptions made in the constructor remain.
            SyncHelper.HasUpdate -= SyncHelper_HasUpdate;
        }

        /// <summary>
        /// 相册文件夹信息赋值
        /// </summary>
        /// <param name="albumName"></param>
        /// <param name="albumId"></param>
        /// <param name="itemType"></param>
        /// <param name="strAlbumLpath"></param>
        /// <param name="albumEntity"></param>
        /// <param name="imageSign"></param>
        /// <param name="showVisibility"></param>
        /// <returns></returns>
        private GalleryAlbum AssignAlbumInfo(string albumName, string albumId, int itemType, string strAlbumLpath, Album albumEntity = null, string imageSign = "Svg_DefaultAlbum_Image", Visibility showVisibility = Visibility.Visible)
        {
            // Builds a row without inserting it. If an exception occurs, the partly filled model
            // is logged and still returned, so callers get an object rather than null.
            var model = new GalleryAlbum();
            try
            {
                // ItemType 0 marks header rows. They are 32 high and show the section header
                // instead of an album entry.
                if (itemType == 0)
                {
                    model.ItemHeight = 32;
                    model.ShowAlbumTypeHeader = Visibility.Visible;
                }

                model.AlbumId = albumId;

                // Title overrides apply in this order. Phone album lpaths use their resource title
                // and become non-editable; the /MagazineUnlock lpath gets a fixed name and is
                // non-editable; renamable phone lpaths use their resource title but stay editable.
                if (GlobalConstDescription.DICPHONEALBUMLPATHS.Contains(strAlbumLpath))
                {
                    albumName = Application.Current.FindResource("Album_" + strAlbumLpath) as string;
                    model.IsCanEdit = false;
                }
                if (!string.IsNullOrEmpty(strAlbumLpath) && strAlbumLpath.Equals("/MagazineUnlock"))
                {
                    albumName = "MagazineUnlock";
                    model.IsCanEdit = false;
                }
                if (GlobalConstDescription.DICPHONEALBUMLPATHSCANRENAME.Contains(strAlbumLpath))
                {
                    albumName = Application.Current.FindResource("Album_" + strAlbumLpath) as string;
                }
                // Sanitizing happens after the overrides, so resource titles are cleaned as well.
                albumName = VertifyAlbumNameIllegal(albumName);
                // The cleaned display name is written back into the stored record. Later duplicate
                // checks in VertifyCreate therefore compare against the displayed name.
                if (ListDBAlbums.ContainsKey(albumId))
                {
                    ListDBAlbums[albumId].AlbumName = albumName;
                }

                model.AlbumTitle = albumName;
                model.ItemType = itemType;
                model.OldAlbumTitle = albumName;
                model.ShowVisibility = showVisibility;
                model.Lpath = strAlbumLpath;
                // When a record is supplied, its CreateTime is copied for ordering and its lpath
                // overrides the strAlbumLpath argument.
                if (albumEntity != null)
                {
                    model.CreateTime = albumEntity.CreateTime;
                    model.Lpath = albumEntity.Lpath;
                }

                // An empty imageSign, as the system header passes, leaves the icon unset.
                if (!string.IsNullOrEmpty(imageSign))
                {
                    model.DefaultImageSvgSource = Application.Current.FindResource(imageSign) as Geometry;
                }

                // Only the Pictures row starts highlighted, matching the initial selection set in
                // InitAlbums.
                if (DefaultSystemAlbumType.Pictures.ToString().Equals(albumId))
                {
                    model.IsSelectedItem = true;
                }

                // A non-null name from GetAlbumGarbage replaces the title last, so it wins over
                // every other title rule. OldAlbumTitle keeps the name set earlier.
                if (!string.IsNullOrEmpty(strAlbumLpath))
                {
                    var garbageCMName = GetPcclientProperties.GetAlbumGarbage(strAlbumLpath);
                    if (garbageCMName != null)
                    {
                        model.AlbumTitle = garbageCMName;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "AssignAlbumInfo",ex.Message}
                        });
            }

            LogHelper.WriteEndTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums, GetType().Name, "AssignAlbumInfo", "Assign Album Info,AlbumId:" + model.AlbumId);
            BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                        { "AssignAlbumInfo","Assign Album Info,AlbumId:" + model.AlbumId }
                    });
            return model;
        }

        /// <summary>
        /// 选择相册
        /// </summary>
        /// <param name="albumId"></param>
        /// <param name="isInitiative"></param>
        public void ChangeSelectAlbum(string albumId, bool isInitiative = false)
        {
            // Callers pass isInitiative false after creating, deleting or hiding albums, when only
            // the selection and toolbar must change. Passing true also reloads the photo area with
            // the album's photos.
            GalleryAllowDrop = true;
            try
            {
                _isInitiative = isInitiative;
                ShowDownloadAll(true, true);
                // Selecting the album with id default-album-3 first starts an upload sync, before
                // that album is looked up.
                if ("default-album-3".Equals(albumId))
                {
                    SyncHelper.Sync(SyncType.Upload);
                }
                // An id that is not listed leaves the selection unchanged. Only the drop flag and
                // the download-all reset above have been applied by then.
                var selectGalleryAlbum =
                    AlbumInfoList.Where(t => Equals(t.AlbumId, albumId)).FirstOrDefault();
                if (selectGalleryAlbum == null)
                {
                    return;
                }

                SelectedAlbum = selectGalleryAlbum;
                // The move list excludes the selected album, so it is rebuilt after every
                // selection change.
                LoadAlbumMoveInfoList();

                InitSelectAlbumStatus();
                //加载图片
                if (isInitiative)
                {
                    _galleryUserControlViewModel.ChangeAlbum(albumId);
                }
                // Returning to Normal with isBack true resets the toolbar flags, hides the zoom
                // view and shows download-all when Pictures is selected.
                GalleryGoToNextOrBackStep(CurrentGalleryStatus.Normal, true);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            {"ChangeSelectAlbum" ,ex.Message }
                        });
            }
        }


        /// <summary>
        /// ChangeAlbumRefreshAlbumCoverImage
        /// </summary>
        /// <param name="galleryFile">galleryFile</param>
        private void ChangeAlbumRefreshAlbumCoverImage(GalleryFile galleryFile)
        {
            try
            {
                // A null file means the selected user album has no cover candidate left, so its
                // cover file and image are cleared. System rows keep theirs.
                if (galleryFile == null)
                {
                    if (SelectedAlbum != null && SelectedAlbum.ItemType == 1 &&
                        !string.IsNullOrEmpty(SelectedAlbum.AlbumId))
                    {
                        SelectedAlbum.CoverGalleryFile = null;
                        SelectedAlbum.AlbumImageSource = null;
                    }

                    return;
                }

                // Only user rows (ItemType 1) get a new cover. The file's hash must also differ
                // from the current cover's, so the same thumbnail is not reloaded.
                if (SelectedAlbum == null || SelectedAlbum.ItemType != 1 ||
                    (SelectedAlbum.ItemType == 1 && SelectedAlbum.CoverGalleryFile != null &&
                     SelectedAlbum.CoverGalleryFile.Hash.Equals(galleryFile.Hash)))
                {
                    return;
                }

                SelectedAlbum.CoverGalleryFile = galleryFile;
                SetAlbumCoverImage(SelectedAlbum);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> { { "ChangeAlbumRefreshAlbumCoverImage", ex.Message } });
            }
        }



        /// <summary>
        /// 获取本地相册
        /// </summary>
        /// <returns></returns>
        private async Task LoadLocalAlbums(bool checkOnLine=false)
        {
            // The loop counts listed rows whose AlbumId contains "default". Any such row means
            // default albums were already loaded into this list, and the method returns without
            // touching it. None of the rows that InitAlbums creates match, so a freshly built list
            // passes this check.
            var k = 0;
            foreach (var item in AlbumInfoList)
            {
                if (item.AlbumId.Contains("default"))
                {
                    k++;
                }
            }
            if (k > 0) { return; }
            // Both move-list sources start empty, so the load below rebuilds them completely.
            AlbumMoveInfoList = new ObservableCollection<GalleryAlbum>();
            DefaultAlbums = new List<GalleryAlbum>();
            try
            {
                List<Album> albums;
                // A normal load reads the table, or fills it from the cloud when the table has no
                // rows. The online path (checkOnLine) only acts when the table is empty and
                // otherwise returns.
                if (!checkOnLine)
                {
                    var albumCount = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT COUNT(*)  FROM Album");
                    if (albumCount <= 0)
                    {
                        // Cloud albums are fetched separately for types "0", "3" and "4" and
                        // merged. They are then sorted by CreateTime descending, so they match the
                        // order of the database query below.
                        albums = await UpdataLocalAlbumByType("0");
                        albums.AddRange(await UpdataLocalAlbumByType("3"));
                        albums.AddRange(await UpdataLocalAlbumByType("4"));
                        albums = (albums).OrderByDescending(x => x.CreateTime).ToList();
                        LogHelper.WriteEndTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                                    GetType().Name, "LoadLocalAlbums", "Update album from cloud first");
                        BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "LoadLocalAlbums","Update album from cloud first" }
                        });
                    }
                    else
                    {
                        // Local rows are read in descending CreateTime order, so user rows
                        // appended in this order end up newest first.
                        albums = await SQLiteDBHelper.Instance.ExecuteReaderListAsync<Album>("SELECT * FROM Album order by CreateTime desc", SaveManager.Instance.AlbumTrans);
                        LogHelper.WriteEndTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                                   GetType().Name, "LoadLocalAlbums", "Update album from local database and count:" + albums.Count);
                        BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "LoadLocalAlbums","Update album from local database and count:" + albums.Count }
                        });
                    }
                }
                else
                {
                    var albumCount = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT COUNT(*)  FROM Album");
                    if (albumCount <= 0)
                    {
                        // The DELETE is started without awaiting it, just before the cloud fetch
                        // writes fresh rows.
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM Album");
                        albums = await UpdataLocalAlbumByType("0");
                        albums.AddRange(await UpdataLocalAlbumByType("3"));
                        albums.AddRange(await UpdataLocalAlbumByType("4"));
                        albums = (albums).OrderByDescending(x => x.CreateTime).ToList();
                    }
                    else
                    {
                        return;
                    }
                }


                // A null or empty result leaves the list with only the fixed rows and keeps the
                // move lists empty.
                if (albums == null || albums.Count == 0)
                {
                    return;
                }

                foreach (var albumItem in albums)
                {
                    // Every record is registered in ListDBAlbums, including deleted ones, so their
                    // names and ids stay resolvable.
                    if (!ListDBAlbums.ContainsKey(albumItem.AlbumId))
                    {
                        ListDBAlbums.Add(albumItem.AlbumId, albumItem);
                    }

                    // Records with IsDelete other than 0 are registered but not shown.
                    if (albumItem.IsDelete != 0)
                    {
                        continue;
                    }

                    var strAlbumName = albumItem.AlbumId;
                    var strAlbumTitle = albumItem.AlbumName;
                    var strAlbumLpath = albumItem.Lpath;
                    // Default ids and default lpaths get resource titles and go into the default
                    // section. All other albums are appended as user rows (ItemType 1) in query
                    // order.
                    if (GlobalConstDescription.DEFAULTSYSTEMALBUMIDS.Contains(strAlbumName))
                    {
                        strAlbumTitle = Application.Current.FindResource("Album_" + strAlbumName).ToString();
                        var imaageSourceKey = Application.Current.FindResource("Svg_DefaultAlbum_" + strAlbumName);
                        var galleryAlbum = AssignAlbumInfo(strAlbumTitle, albumItem.AlbumId, 2, albumItem.Lpath, null, "Svg_DefaultAlbum_" + strAlbumName);
                        // Every default id needs an entry in DICDEFAYLTSYSTEMALBUMSIGH. A missing
                        // key throws into the outer catch, and the remaining albums are then not
                        // loaded.
                        var defaultSystemAlbumType = GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH[strAlbumName];
                        InsertDefaultAlbum(defaultSystemAlbumType, InsertDefaultAlbumInOrder(galleryAlbum, strAlbumName), galleryAlbum);
                        // _deleteAlbum records the default-album-3 row, so RefreshAlbumList does
                        // not create a second one.
                        if ("default-album-3".Equals(strAlbumName))
                        {
                            _deleteAlbum = galleryAlbum;
                        }
                    }
                    else if (GlobalConstDescription.DEFAULTSYSTEMALBUMLPATHS.Contains(strAlbumLpath))
                    {
                        strAlbumTitle = Application.Current.FindResource("Album_" + strAlbumLpath) as string;
                        var imaageSourceKey = Application.Current.FindResource("Svg_DefaultAlbum_" + strAlbumLpath);
                        var galleryAlbum = AssignAlbumInfo(strAlbumTitle, albumItem.AlbumId, 2, albumItem.Lpath, null, "Svg_DefaultAlbum_" + strAlbumLpath);
                        var defaultSystemAlbumType = GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH[strAlbumLpath];
                        InsertDefaultAlbum(defaultSystemAlbumType, InsertDefaultAlbumInOrder(galleryAlbum, strAlbumLpath), galleryAlbum);
                    }
                    else
                    {
                        var addAlbum = AssignAlbumInfo(strAlbumTitle, albumItem.AlbumId, 1, albumItem.Lpath, albumItem);
                        AlbumInfoList.Add(addAlbum);
                    }

                    if (!ListDBAlbums.ContainsKey(albumItem.AlbumId))
                    {
                        if (GlobalConstDescription.DICPHONEALBUMLPATHS.Contains(albumItem.Lpath))
                        {
                            albumItem.AlbumName = Application.Current.FindResource("Album_" + albumItem.Lpath) as string;
                        }

                        if (!string.IsNullOrEmpty(albumItem.Lpath) && albumItem.Lpath.Equals("/MagazineUnlock"))
                        {
                            albumItem.AlbumName = "MagazineUnlock";
                        }

                        ListDBAlbums.Add(albumItem.AlbumId, albumItem);
                    }
                }
                // The header is added once after the loop if default albums were collected and no
                // header exists yet. InsertDefaultAlbum may already have created it during the
                // loop.
                if (systemGalleryTypeItem == null && DefaultAlbums.Count > 0)
                {
                    LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                                    GetType().Name, "LoadLocalAlbums", "InsertSystemGalleryTypeItem From LoadLocalTable");
                    BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "LoadLocalAlbums","InsertSystemGalleryTypeItem From LoadLocalTable" }
                        });
                    InsertSystemAlbumTypeItem();
                }

                // The move list is rebuilt last, from the finished main list.
                LoadAlbumMoveInfoList();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "LoadLocalAlbums",ex.Message}
                        });
            }
        }
        /// <summary>
        /// Inserts the default album in order.
        /// </summary>
        /// <param name="galleryAlbum">The gallery album.</param>
        /// <param name="key">The key.</param>
        /// <param name="moveDefaultList">The move default list.</param>
        /// <returns></returns>
        private int InsertDefaultAlbumInOrder(GalleryAlbum galleryAlbum, string key, List<GalleryAlbum> moveDefaultList = null)
        {
            // Returns the index at which a default album should be inserted so that defaults
            // follow the order of DEFAULTSYSTEMALBUMIDS. As a side effect it records the album in
            // DefaultAlbums. A result of -1 means nothing is inserted, because InsertDefaultAlbum
            // ignores negative indexes.
            var lastItemIndex = -1;
            try
            {
                if (galleryAlbum == null)
                {
                    return -1;
                }
                var isMoveAlbums = false;
                GalleryAlbum permodel = null;
                // Without a move list, the candidates are the listed ItemType 2 rows other than
                // Pictures and RecentlyUpload.
                var defaultAlbums = moveDefaultList ?? AlbumInfoList?.Where(t => t.ItemType == 2 && (!DefaultSystemAlbumType.Pictures.ToString().Equals(t.AlbumId) && !DefaultSystemAlbumType.RecentlyUpload.ToString().Equals(t.AlbumId))).ToList();
                if (moveDefaultList != null)
                {
                    isMoveAlbums = true;
                }
                // When no defaults are present, the first one goes to index 3, after Pictures,
                // RecentlyUpload and the system header that InsertDefaultAlbum adds at index 2. If
                // the album is already in DefaultAlbums, the empty loop below leaves -1 and
                // nothing is inserted.
                if (defaultAlbums == null || defaultAlbums.Count == 0)
                {
                    if (DefaultAlbums.Count(t => t.AlbumId.Equals(galleryAlbum.AlbumId)) == 0)
                    {
                        DefaultAlbums.Add(galleryAlbum);
                        return 3;
                    }
                }

                // keyIndex is -1 for a key that is not in DEFAULTSYSTEMALBUMIDS, so such an album
                // is placed in front of the first ranked default.
                var keyIndex = Array.IndexOf(GlobalConstDescription.DEFAULTSYSTEMALBUMIDS, key);
                foreach (var item in defaultAlbums)
                {
                    int index;
                    if (GlobalConstDescription.DEFAULTSYSTEMALBUMIDS.Contains(item.AlbumId))
                    {
                        index = Array.IndexOf(GlobalConstDescription.DEFAULTSYSTEMALBUMIDS, item.AlbumId);
                    }
                    else
                    {
                        // Rows matched neither by id nor by lpath in DEFAULTSYSTEMALBUMIDS have no
                        // rank and are skipped.
                        if (!GlobalConstDescription.DEFAULTSYSTEMALBUMIDS.Contains(item.Lpath))
                        {
                            continue;
                        }
                        index = Array.IndexOf(GlobalConstDescription.DEFAULTSYSTEMALBUMIDS, item.Lpath);
                    }
                    permodel = item;
                    // The first existing default ranked at or after the key gives the insert
                    // index, so the new album goes in front of it. Example: with key rank 1 and
                    // existing ranks 0 and 2 in the main list, rank 0 sets the end index 3 + 2 =
                    // 5; rank 2 then matches, and its row index is returned.
                    if (keyIndex <= index)
                    {
                        if (!isMoveAlbums)
                        {
                            lastItemIndex = AlbumInfoList.IndexOf(permodel);
                        }
                        else
                        {
                            lastItemIndex = AlbumMoveInfoList.IndexOf(permodel);
                        }
                        if (!DefaultAlbums.Exists(t => galleryAlbum.AlbumId.Equals(t.AlbumId)))
                        {
                            DefaultAlbums.Add(galleryAlbum);
                        }

                        break;
                    }
                    if (!DefaultAlbums.Exists(t => galleryAlbum.AlbumId.Equals(t.AlbumId)))
                    {
                        DefaultAlbums.Add(galleryAlbum);
                    }
                    // Until a later-ranked row is found, the index points past the defaults: 3
                    // plus the count in the main list, or the count alone in the move list.
                    lastItemIndex = (isMoveAlbums ? 0 : 3) + defaultAlbums.Count;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "InsertDefaultAlbumInOrder",ex.Message}
                        });
            }

            return lastItemIndex;
        }

        /// <summary>
        /// updata by album type
        /// </summary>
        /// <param name="type">album type.</param>
        /// <returns></returns>
        private async Task<List<Album>> UpdataLocalAlbumByType(string type)
        {
            // Runs the paging loop on the thread pool, with DenyChildAttach on the default
            // scheduler as Task.Run does, and returns all albums of one type.
            return await Task.Factory.StartNew<List<Album>>(
                () =>
                {
                    var albumRespone = new QueryAlbumResponse();
                    var result = new List<Album>();
                    string cursor = null;
                    QueryAlbum albumRequest;
                    do
                    {
                        // Each request asks for at most 100 albums of the given type, continuing
                        // from the cursor of the previous response. The first request sends a null
                        // cursor.
                        albumRequest = new QueryAlbum {
                            limit = 100,
                            albumType = new[] { type },
                            cursor = cursor,
                        };
                        albumRespone = PCInterfaceFactory.Instance.HttpRequest<QueryAlbumResponse>(CloudPhotoInterfaceType.QueryAlbum, albumRequest, "POST");
                        // A null response, a non-zero code or a missing list ends paging with
                        // whatever was collected so far. Pages of 100, 100 and 50, where the last
                        // response has no cursor, take three requests and return 250 albums.
                        if (albumRespone != null && albumRespone.code == 0 && albumRespone.albumList != null)
                        {
                            cursor = albumRespone.cursor;
                            foreach (var a in albumRespone.albumList)
                            {
                                // A renamable phone album whose cloud name contains a dot gets its
                                // resource title before it is stored.
                                if (GlobalConstDescription.DICPHONEALBUMLPATHSCANRENAME.Contains(a.lpath) && a.albumName.Contains('.'))
                                {
                                    a.albumName = Application.Current.FindResource("Album_" + a.lpath) as string;
                                }
                                // Expand is stored as JSON text, or as null when the cloud sent
                                // none.
                                result.Add(new Album {
                                    AlbumId = a.albumId,
                                    AlbumName = a.albumName,
                                    AlbumType = type,
                                    CreateTime = a.createTime,
                                    Lpath = a.lpath,
                                    Expand = a.expand == null ? null : JsonConvert.SerializeObject(a.expand)
                                });
                            }
                            try
                            {
                                // The whole accumulated list is written after each page, so
                                // earlier pages are written again. INSERT OR REPLACE replaces rows
                                // that collide on a unique key instead of failing. The write is
                                // not awaited, and exceptions from the call are swallowed.
                                SQLiteDBHelper.Instance.FastExecuteListAsync<Album>(@"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );", result, SaveManager.Instance.AlbumTrans);
                            }
                            catch (Exception)
                            {

                            }
                        }
                        else
                        {
                            cursor = null;
                        }
                    } while (cursor != null);
                    LogHelper.WriteTraceLog(
                        ModuleType.GalleryApp,
                        UpLogType.AlbumCount,
                        GetType().Name,
                        "UpdataLocalAlbumByType",
                        "Download from the cloud and type:" + type + " count:" + result.Count);
                    BiLogManager.Instance.OperateLog(UpLogType.AlbumCreate, new Dictionary<string, object> {
                        { "UpdataLocalAlbumByType","Download from the cloud and type:" + type + " count:" + result.Count }
                    });
                    return result;
                }, System.Threading.CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }



        /// <summary>
        /// Alb the ums list item esc key down.
        /// </summary>
        private void AlbumListItemEscKeyDown()
        {
            // Esc abandons a new album being named, because passing false drops the placeholder.
            // It also closes any rename editor.
            InitSelectAlbumStatus(false);
        }
        /// <summary>
        /// 上传时加载Album
        /// </summary>
        private void LoadAlbumMoveInfoList()
        {
            // Rebuilds AlbumMoveInfoList from AlbumInfoList, leaving out header rows and the
            // selected album, so the album currently shown is not offered as a target.
            var galleryAlbums = new ObservableCollection<GalleryAlbum>();
            var withOutAlbumId = string.Empty;
            if (SelectedAlbum != null)
            {
                withOutAlbumId = SelectedAlbum.AlbumId;
            }

            try
            {
                // Albums in CANNOTUPLOADSYSTEMALBUMIDS are left out unless their lpath is a
                // default lpath.
                var user = AlbumInfoList.Where(t =>
                    (!GlobalConstDescription.CANNOTUPLOADSYSTEMALBUMIDS.Contains(t.AlbumId) ||
                    GlobalConstDescription.DEFAULTSYSTEMALBUMLPATHS.Contains(t.Lpath)) && t.ItemType != 0 &&
                    !withOutAlbumId.Equals(t.AlbumId));

                if (user != null && user.Count() > 0)
                {
                    foreach (var u in user)
                    {
                        galleryAlbums.Add(u);
                    }
                }

                // The property is set before the defaults are added, because InsertDefaultAlbum
                // with isMovelist inserts into AlbumMoveInfoList, which is this same collection.
                AlbumMoveInfoList = galleryAlbums;
                // Lpath-matched defaults, which InsertDefaultAlbum keeps out of the main list, are
                // placed among the move list's ItemType 2 rows by rank. When the move list has no
                // ItemType 2 rows, InsertDefaultAlbumInOrder returns -1 for them, since they are
                // already in DefaultAlbums, and they are not added.
                foreach (var item in DefaultAlbums.Where(t =>
                    GlobalConstDescription.DEFAULTSYSTEMALBUMLPATHS.Contains(t.Lpath) && !withOutAlbumId.Equals(t.AlbumId)).ToList())
                {
                    InsertDefaultAlbum(item.DefaultSystemAlbumType, InsertDefaultAlbumInOrder(item, item.Lpath, galleryAlbums.Where(t => t.ItemType == 2).ToList()), item, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "LoadAlbumMoveInfoList",ex.Message}
                        });
            }
        }

        /// <summary>
        /// 修改模块
        /// </summary>
        /// <param name="pageType"></param>
        private void ChangeModule(PageType pageType)
        {
            // Switching modules is left to whatever listens to ChangeModulesCommand on the
            // messenger.
            Messenger.Instance().Notify("ChangeModulesCommand", pageType);
        }

        /// <summary>
        /// 通过右键菜单重命名相册
        /// </summary>
        private void RenameByContextMenuCommit()
        {
            // operateType is set only for the duration of RenameCommit, so its operation log
            // records a right-click source. Null means the shortcut key.
            operateType = OperateType.RightMouse;
            RenameCommit();
            operateType = null;
        }
        /// <summary>
        /// 如果修改的是新创建的相册，则不需要重置编辑状态
        /// </summary>
        private void RenameCommit()
        {
            if (SelectedAlbum == null)
            {
                return;
            }

            // A rename request is ignored while a new album is being named, so the placeholder is
            // never turned into a rename.
            if (_albumOperateType == AlbumOperateType.Add)
            {
                return;
            }
            _albumOperateType = AlbumOperateType.Rename;
            // InitAlbumStatus clears the highlight on the last selected row before the selected
            // row is marked.
            InitAlbumStatus();

            // 只有可编辑的相册，才弹出文本框
            if (SelectedAlbum.ItemType == 0)
            {
                return;
            }

            SelectedAlbum.IsSelectedItem = true;
            SelectedAlbum.AlbumOperateType = AlbumOperateType.Rename;
            // Only user rows open the name editor. System rows (ItemType 2) return to Normal and
            // raise CreateErrorAction with the rename error text.
            if (SelectedAlbum.ItemType == 1)
            {
                var type = operateType == null ? OperateType.ShortcutKey : operateType.Value;
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BasicRenameAlbum, type);
                SelectedAlbum.ShowEdit = Visibility.Visible;
                // The id is kept so that InitSelectAlbumStatus can close this editor even if
                // SelectedAlbum changes before the rename ends.
                _editAlbumId = SelectedAlbum.AlbumId;
            }
            else if (SelectedAlbum.ItemType == 2)
            {
                _albumOperateType = AlbumOperateType.Normal;
                CreateErrorAction?.Invoke(Application.Current.FindResource("Album_RenameError") as string);
            }
        }

        /// <summary>
        /// 鼠标滚动状态
        /// </summary>
        /// <param name="sender"></param>
        private void ListBoxScrollMouseEnter(object sender)
        {
            // Shows the scrollbar only when the summed row heights exceed the height passed in as
            // the command parameter. Example: 3 header rows and 5 other rows give 3*32 + 5*44 =
            // 316, so a 300-high viewport shows the bar. A parameter that does not parse reads as
            // 0.
            var height = GetListBoxActualHeight();
            if (height == 0)
            {
                return;
            }

            double.TryParse($"{sender}", out double actualHeight);
            if (height > actualHeight)
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
        }

        /// <summary>
        /// 鼠标离开状态
        /// </summary>
        private void ListBoxScrollMouseLeave()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        /// <summary>
        /// 获取ListBox的ActualHeight
        /// </summary>
        /// <returns></returns>
        private double GetListBoxActualHeight()
        {
            // Estimates the content height from fixed row heights instead of measuring: 32 per
            // header row and 44 per other row. A null list gives 0, and the caller then leaves the
            // scrollbar alone.
            double height = 0;
            if (AlbumInfoList == null)
            {
                return height;
            }

            try
            {
                foreach (var item in AlbumInfoList)
                {
                    if (item.ShowAlbumTypeHeader == Visibility.Visible)
                    {
                        height += 32;
                    }
                    else
                    {
                        height += 44;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "GetListBoxActualHeight",ex.Message}
                        });
            }

            return height;
        }

        /// <summary>
        /// lost focus
        /// </summary>
        /// <param name="galleryAlbum">galleryAlbum</param>
        private void CancelInsertAlbum(GalleryAlbum galleryAlbum)
        {
            // Removes the unfinished new-album row and undoes what InsertAlbumItem changed: it
            // restores Normal mode, the add icon on _moreAlbum and the upload button.
            if (galleryAlbum == null)
            {
                return;
            }

            _albumOperateType = AlbumOperateType.Normal;
            AlbumInfoList.Remove(galleryAlbum);
            _moreAlbum.ShowRightImg = Visibility.Visible;
            UploadIsEnabled = true;
        }

        /// <summary>
        /// 初始化状态
        /// </summary>
        private void InitSelectAlbumStatus(bool isStayEditStatus = true)
        {
            // Resets the list edit state. With isStayEditStatus true a typed new name is kept in
            // editing mode; with false the placeholder row is dropped.
            _moreAlbum.ShowRightImg = Visibility.Visible;
            try
            {
                if (SelectedAlbum != null)
                {
                    switch (_albumOperateType)
                    {
                        case AlbumOperateType.Add:
                            // Esc and name-sanitizing failures pass false, which cancels the new
                            // row whatever was typed.
                            if (!isStayEditStatus)
                            {
                                CancelInsertAlbum(AddAlbumItem);
                            }
                            else
                            {
                                // A placeholder without a title is dropped. One with a title has
                                // its title cleared and stays in edit mode, with the add icon
                                // hidden.
                                if (AddAlbumItem == null || string.IsNullOrEmpty(AddAlbumItem.AlbumTitle))
                                {
                                    CancelInsertAlbum(AddAlbumItem);
                                }
                                else
                                {
                                    AddAlbumItem.AlbumTitle = string.Empty;
                                    _moreAlbum.ShowRightImg = Visibility.Collapsed;
                                }
                            }


                            return;

                        case AlbumOperateType.Rename:
                            if (SelectedAlbum.ItemType == 1)
                            {
                                // The title is restored from the stored record, which discards the
                                // unsaved edit. An unknown id leaves the title null.
                                SelectedAlbum.AlbumTitle = ListDBAlbums.ContainsKey(SelectedAlbum.AlbumId) ? ListDBAlbums[SelectedAlbum.AlbumId].AlbumName : null;
                                SelectedAlbum.ShowEdit = Visibility.Collapsed;
                                SelectedAlbum.ShowVisibility = Visibility.Visible;
                            }
                            // The editor opened by RenameCommit is also closed through the
                            // remembered id, which covers a selection that moved during the
                            // rename.
                            if (!string.IsNullOrEmpty(_editAlbumId))
                            {
                                var album = AlbumInfoList.FirstOrDefault(t => _editAlbumId.Equals(t.AlbumId));
                                if (album != null)
                                {
                                    album.ShowEdit = Visibility.Collapsed;
                                    album.ShowVisibility = Visibility.Visible;
                                }
                            }
                            _editAlbumId = string.Empty;
                            return;
                    }

                    // In Normal or Delete mode, any non-header row just closes its editor, and the
                    // photo selection is cleared.
                    if (SelectedAlbum.ItemType != 0)
                    {
                        SelectedAlbum.ShowEdit = Visibility.Collapsed;
                        SelectedAlbum.ShowVisibility = Visibility.Visible;
                        _galleryUserControlViewModel.CancelGallerySelect();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "InitSelectAlbumStatus",ex.Message}
                        });
            }
        }

        /// <summary>
        /// 新增File
        /// </summary>
        private void InsertAlbumItem()
        {
            try
            {
                // A pending add or rename is committed first, so only one placeholder row exists
                // at a time.
                switch (_albumOperateType)
                {
                    case AlbumOperateType.Add:
                        EditAlbumInfoLostFocus(AddAlbumItem);
                        break;

                    case AlbumOperateType.Rename:
                        EditAlbumInfoLostFocus(SelectedAlbum);
                        break;
                }
                _moreAlbum.ShowRightImg = Visibility.Collapsed;
                // The placeholder is an editable user row with no AlbumId until it is submitted.
                // It is inserted right after _moreAlbum so it appears first among the user albums.
                AddAlbumItem = new GalleryAlbum();
                _albumOperateType = AlbumOperateType.Add;
                AddAlbumItem.AlbumTitle = "";
                AddAlbumItem.OldAlbumTitle = "";
                AddAlbumItem.ShowEdit = Visibility.Visible;
                AddAlbumItem.ItemType = 1;
                AddAlbumItem.AlbumOperateType = AlbumOperateType.Add;

                //插入File
                var toPosition = AlbumInfoList.IndexOf(_moreAlbum) + 1;
                LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.AlbumCreate,
                        GetType().Name, "InsertAlbumItem", " Add album and AlbumId:" + AddAlbumItem.AlbumId);
                BiLogManager.Instance.OperateLog(UpLogType.AlbumCreate, new Dictionary<string, object> {
                    { "InsertAlbumItem"," Add album and AlbumId:" + AddAlbumItem.AlbumId}
                });
                AlbumInfoList.Insert(toPosition, AddAlbumItem);
                // Upload stays disabled until the placeholder is committed or cancelled.
                UploadIsEnabled = false;
                ListBoxFocusAction?.Invoke("gallery");
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "InitSelectAlbumStatus",ex.Message}
                        });
            }
        }

        /// <summary>
        /// 提交文件夹信息
        /// </summary>
        /// <returns></returns>
        private Album SubmitAlbumInfo(string albumName)
        {
            // Creates or renames the record for the current edit mode and then requests an
            // EditAlbum sync. In any other mode it returns a new empty Album.
            var album = new Album();
            switch (_albumOperateType)
            {
                case AlbumOperateType.Add:
                    DateTime currentTime = new DateTime();
                    currentTime = DateTime.UtcNow;
                    // Milliseconds since the Unix epoch, in UTC, make the lpath and id distinct
                    // per creation. With the name Trip and a value of 12345, the lpath is
                    // /Pictures/PC/Trip12345 and the id is default-album-300-<hash>-12345, where
                    // <hash> is the string hash code of the lower-cased lpath.
                    var operationTime = (currentTime - new DateTime(1970, 1, 1)).TotalMilliseconds;
                    var lPath = "/Pictures/PC/" + albumName + ((long)operationTime).ToString();
                    var strAlbumId =
                        "default-album-300-" +
                        Convert.ToString(lPath.ToLower(new CultureInfo("EN-US"))).GetHashCode().ToString() +
                        "-" + ((long)operationTime).ToString();
                    // CreateTime uses local time through TimeHelper, unlike the UTC value used for
                    // the id and lpath.
                    var addCreateTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
                    // The expand field starts with emptyShow set to 1 and is stored as JSON text.
                    var addExpandDic = new Dictionary<string, string> { { "emptyShow", "1" } };
                    album = new Album {
                        Lpath = lPath,
                        AlbumId = strAlbumId,
                        AlbumName = albumName,
                        CreateTime = addCreateTime,
                        AlbumType = "0",
                        Operation = "0",
                        Expand = JsonConvert.SerializeObject(addExpandDic)
                    };
                    // The record is added to ListDBAlbums before the database insert, so duplicate
                    // checks see the new name right away.
                    if (!ListDBAlbums.ContainsKey(album.AlbumId))
                    {
                        ListDBAlbums.Add(album.AlbumId, album);
                    }
                    BiLogManager.Instance.OperateLog(UpLogType.AlbumCreate, new Dictionary<string, object> {
                            {"albumid",album.AlbumId }
                    });

                    // The insert is not awaited. Until it completes, the record in ListDBAlbums is
                    // what the rest of the class reads.
                    SQLiteDBHelper.Instance.FastExecuteItemAsync(@"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );", album, SaveManager.Instance.AlbumTrans);

                    LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.AlbumCreate,
                        GetType().Name, "SubmitAlbumInfo", "Add album and AlbumId:" + strAlbumId);
                    BiLogManager.Instance.OperateLog(UpLogType.AlbumCreate, new Dictionary<string, object> {
                            { "SubmitAlbumInfo","Add album and AlbumId:" + strAlbumId}
                        });
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BasicCreateAlbum, OperateType.ButtonChick, new Dictionary<string, object>{
                            { "id",strAlbumId},
                            {"total",AppManager.Instance.Gallery.GetOriginalSource().Count}
                        });
                    break;

                case AlbumOperateType.Rename:
                    // A rename only touches a known record, and only when the name actually
                    // changed. Operation becomes "1" unless it is already "0", in which case it
                    // keeps that value.
                    if (ListDBAlbums.ContainsKey(SelectedAlbum.AlbumId))
                    {
                        album = ListDBAlbums[SelectedAlbum.AlbumId];
                        if (!albumName.Equals(album.AlbumName))
                        {
                            album.AlbumName = albumName;
                            if (string.IsNullOrEmpty(album.Operation) || !album.Operation.Equals("0"))
                            {
                                album.Operation = "1";
                            }

                            BiLogManager.Instance.OperateLog(UpLogType.AlbumRename, new Dictionary<string, object> {
                                { "albumid", album.AlbumId }
                            });

                            SQLiteDBHelper.Instance.UpdateObject(album, SaveManager.Instance.AlbumTrans);
                            LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.AlbumRename,
                                GetType().Name, "SubmitAlbumInfo", "Rename album and AlbumId:" + SelectedAlbum.AlbumId);
                            BiLogManager.Instance.OperateLog(UpLogType.AlbumRename, new Dictionary<string, object> {
                            { "SubmitAlbumInfo","Rename album and AlbumId:" + SelectedAlbum.AlbumId }
                        });
                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BasicRenameAlbum, OperateType.RightMouse, 1, OperationLogManger.GetExtend(new KeyValuePair<string, object>("id", SelectedAlbum.AlbumId),
                            new KeyValuePair<string, object>("total", AppManager.Instance.Gallery.GetOriginalSource().Count)), 0, OprTypeDelayedFlag.Delayed);
                        }
                    }
                    break;
            }
            // The sync request runs after adds and after renames, including renames that changed
            // nothing.
            SyncHelper.Sync(SyncType.EditAlbum);
            return album;
        }

        /// <summary>
        /// 点击相册列表外部时，提交正在新建或重命名的相册
        /// </summary>
        public void ClickOutSideFromAlbumList()
        {
            try
            {
                // Clicking outside the list commits the current add or rename the same way losing
                // focus does.
                switch (_albumOperateType)
                {
                    case AlbumOperateType.Add:
                        EditAlbumInfoLostFocus(AddAlbumItem);
                        break;

                    case AlbumOperateType.Rename:
                        EditAlbumInfoLostFocus(SelectedAlbum);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "ClickOutSideFromAlbumList",ex.Message}
                        });
            }
        }

        /// <summary>
        /// Edits the album information lost focus.
        /// </summary>
        /// <param name="album">The album.</param>
        public void EditAlbumInfoLostFocus(object album)
        {
            try
            {
                // Commits the name of the row being added or renamed. Delete and Normal modes only
                // reset to Normal. Reserved, empty or duplicate names restore the previous state
                // instead of saving.
                var item = album as GalleryAlbum;
                if (item == null)
                {
                    return;
                }

                var temp = (item.AlbumTitle ?? "").Trim();
                if (_albumOperateType == AlbumOperateType.Delete ||
                    _albumOperateType == AlbumOperateType.Normal)
                {
                    _albumOperateType = AlbumOperateType.Normal;
                    return;
                }

                // An empty edit falls back to the row's current title, which for a rename is the
                // title still shown on the selected album.
                if (string.IsNullOrEmpty(temp))
                {
                    switch (_albumOperateType)
                    {
                        case AlbumOperateType.Add:
                            temp = AddAlbumItem?.AlbumTitle;
                            break;

                        case AlbumOperateType.Rename:
                            temp = SelectedAlbum?.AlbumTitle;
                            break;
                    }
                }

                // Reserved names are rejected. The message is shown only for editable rows, and
                // the edit state is reset in either case.
                if (temp.Equals(Application.Current.FindResource("Album_/Galvorio/MagazineUnlock") as string) || GlobalConstDescription.CANNOTEDITALBUMNAMEKEY.Contains(temp))
                {
                    if (item.IsCanEdit)
                        ShowMessage(Application.Current.FindResource("Error_CanNotAllowAlbumName") as string);
                    InitSelectAlbumStatus();
                    return;
                }

                // An empty name ends a rename without any change. For an add it continues, and the
                // row is cancelled below once sanitizing leaves nothing.
                if (string.IsNullOrEmpty(temp) && _albumOperateType != AlbumOperateType.Add)
                {
                    InitSelectAlbumStatus();
                    return;
                }

                Album album1 = null;
                // _isSubmit is true only between SubmitAlbumInfo and the end of this method. A
                // nested call in that window skips submission and, with album1 null, only resets
                // the edit state.
                if (!_isSubmit)
                {
                    // A name made only of forbidden characters, such as "...", sanitizes to an
                    // empty string. The placeholder is then dropped through
                    // InitSelectAlbumStatus(false).
                    var temp2 = VertifyAlbumNameIllegal(temp);
                    if (temp2.Length > 0)
                    {
                        temp = temp2;
                    }
                    else
                    {
                        InitSelectAlbumStatus(false);
                        return;
                    }

                    // VertifyCreate rejects duplicates among non-deleted albums, while still
                    // letting a rename keep its own name.
                    if (string.IsNullOrEmpty(temp) || (_albumOperateType != AlbumOperateType.Normal && !VertifyCreate(temp)))
                    {
                        InitSelectAlbumStatus();
                        return;
                    }

                    album1 = SubmitAlbumInfo(temp);
                    _isSubmit = true;
                }

                if (album1 != null)
                {
                    switch (_albumOperateType)
                    {
                        case AlbumOperateType.Add:
                            //新建相册
                            var galleryAlbum = new GalleryAlbum {
                                AlbumId = album1.AlbumId,
                                AlbumTitle = album1.AlbumName,
                                CreateTime = album1.CreateTime,
                                IsSelectedItem = false,
                                Lpath = album1.Lpath,
                                ItemType = 1,
                                ShowVisibility = Visibility.Visible,
                                ShowEdit = Visibility.Collapsed,
                                DefaultImageSvgSource = defalutImage
                            };
                            // The placeholder row is swapped in place for the real row, so the row
                            // keeps its position in the list.
                            if (AddAlbumItem != null)
                            {
                                var indextemp = AlbumInfoList.IndexOf(AddAlbumItem);
                                if (indextemp > 0)
                                {
                                    AlbumInfoList[indextemp] = galleryAlbum;
                                }
                            }
                            else
                            {
                                //新创建相册--只有一条
                                AlbumInfoList.Insert(AlbumInfoList.IndexOf(_moreAlbum) + 1, galleryAlbum);
                                var insertAlbumItem = AlbumInfoList[AlbumInfoList.IndexOf(galleryAlbum)];
                                SelectedAlbum = insertAlbumItem;
                            }

                            // The new row becomes the selection. ChangeSelectAlbum then refreshes
                            // the move list and toolbar without reloading the photo area, because
                            // isInitiative is false.
                            var index = AlbumInfoList.IndexOf(galleryAlbum);
                            if (index > 0)
                            {
                                SelectedAlbum = AlbumInfoList[index];
                            }
                            ChangeSelectAlbum(SelectedAlbum.AlbumId);
                            break;

                        case AlbumOperateType.Rename:
                            // A rename only updates the displayed row here; SubmitAlbumInfo
                            // already changed the record.
                            var editIndex = AlbumInfoList.IndexOf(SelectedAlbum);
                            if (editIndex > 0)
                            {
                                var selectedAlbumItem = AlbumInfoList[editIndex];
                                selectedAlbumItem.AlbumTitle = album1.AlbumName;
                                selectedAlbumItem.ShowVisibility = Visibility.Visible;
                                selectedAlbumItem.ShowEdit = Visibility.Collapsed;
                            }
                            break;
                    }
                }
                else
                {
                    InitSelectAlbumStatus();
                }
                // This runs after both the success and the reset paths, so the move list shows the
                // new or renamed album. The mode and the submit guard are then cleared.
                LoadAlbumMoveInfoList();
                _albumOperateType = AlbumOperateType.Normal;
                _isSubmit = false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "EditAlbumInfoLostFocus",ex.Message}
                        });
            }

            // Focus goes back to the album list even after an error.
            ListBoxFocusAction?.Invoke("gallery");
        }

        /// <summary>
        /// Deletes the album action.
        /// </summary>
        /// <param name="albumId">The album identifier.</param>
        public void DeleteAlbumAction(object albumId)
        {
            // Deletion is refused for system ids, default lpaths and header rows. For user rows it
            // asks for confirmation through ShowTwiceCommiteWindowAction and continues in the
            // callback.
            if (SelectedAlbum == null)
            {
                return;
            }
            //系统相册ID集合
            var tempAlbumId = string.Concat(albumId);
            if (GlobalConstDescription.DEFAULTSYSTEMALBUMIDS.Contains(tempAlbumId) || GlobalConstDescription.DEFAULTSYSTEMALBUMLPATHS.Contains(SelectedAlbum.Lpath) ||
                SelectedAlbum.ItemType == 0)
            {
                return;
            }
            _moreAlbum.ShowRightImg = Visibility.Visible;
            // A mode other than Normal is remembered in oldAlbumOperateType so that a cancelled
            // confirmation can restore it.
            if (_albumOperateType == AlbumOperateType.Normal)
            {
                _albumOperateType = AlbumOperateType.Delete;
            }
            else
            {
                oldAlbumOperateType = _albumOperateType;
                _albumOperateType = AlbumOperateType.Delete;
            }

            // Delete while a new album is being named discards the placeholder and asks nothing.
            if (oldAlbumOperateType == AlbumOperateType.Add)
            {
                //正在创建相册
                CancelInsertAlbum(AddAlbumItem);
                oldAlbumOperateType = AlbumOperateType.Normal;
                return;
            }

            SelectedAlbum.ShowEdit = Visibility.Collapsed;
            SelectedAlbum.IsSelectedItem = true;
            // The view is expected to call ShowTwiceCommiteWindowCallBack with the user's answer;
            // nothing else happens here.
            ShowTwiceCommiteWindowAction?.Invoke(ShowTwiceCommiteWindowCallBack);
        }

        /// <summary>
        /// 二次提交窗口
        /// </summary>
        public void ShowTwiceCommiteWindowCallBack(bool? isConfirm)
        {
            // true deletes the album. false or null logs a cancelled delete and restores the mode
            // that was active before the delete.
            if (isConfirm == true)
            {
                CommiteDeleteAlbum();
            }
            else
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BasicDeleteAlbum, OperateType.ButtonChick, 0, OperationLogManger.GetExtend(new KeyValuePair<string, object>("id", SelectedAlbum.AlbumId),
                            new KeyValuePair<string, object>("total", AppManager.Instance.Gallery.GetOriginalSource().Count)), 0, OprTypeDelayedFlag.Delayed);
                if (oldAlbumOperateType != AlbumOperateType.Normal)
                {
                    _albumOperateType = oldAlbumOperateType;
                    oldAlbumOperateType = AlbumOperateType.Normal;
                }
            }
        }

        /// <summary>
        /// 提交确认按钮
        /// 删除相册并同步
        /// </summary>
        private async void CommiteDeleteAlbum()
        {
            try
            {
                // The waiting text comes from resources. If the resource is missing, the method
                // returns and nothing is deleted.
                var waitToDel = Application.Current.TryFindResource("GalleryLoading_GalleryDelete");
                if (waitToDel == null)
                {
                    return;
                }
                AppManager.Instance.App.OpenWaitingWindow(waitToDel.ToString());
                // Logging, the list update and the DeleteAlbum sync run on a worker thread.
                // DeleteDisplayAlbum moves its UI changes onto the dispatcher with
                // DispatcherHelper.RunSync.
                await Task.Run(() =>
                {
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BasicDeleteAlbum, OperateType.ButtonChick, 1, OperationLogManger.GetExtend(new KeyValuePair<string, object>("id", SelectedAlbum.AlbumId),
                            new KeyValuePair<string, object>("total", AppManager.Instance.Gallery.GetOriginalSource().Count)), 0, OprTypeDelayedFlag.Delayed);
                    DeleteDisplayAlbum(SelectedAlbum.AlbumId);
                    LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.AlbumDelete,
                        GetType().Name, "CommiteDeleteAlbum", "Delete album and AlbumId:" + SelectedAlbum.AlbumId);
                    BiLogManager.Instance.OperateLog(UpLogType.AlbumDelete, new Dictionary<string, object> {
                            { "CommiteDeleteAlbum","Delete album and AlbumId:" + SelectedAlbum.AlbumId }
                        });
                    SyncHelper.Sync(SyncType.DeleteAlbum); // 删除相册
                });

                // The waiting window is closed both after success and in the catch.
                AppManager.Instance.App.CloseWaitingWindow();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbumDelete, new Dictionary<string, object> {
                            { "CommiteDeleteAlbum",ex.Message}
                        });
                AppManager.Instance.App.CloseWaitingWindow();
            }
        }
        /// <summary>
        /// 删除刷新页面显示
        /// </summary>
        /// <param name="albumId">相册ID</param>
        /// <param name="isLocalDelete">本地删除标示</param>
        public void DeleteDisplayAlbum(string albumId, bool isLocalDelete = true)
        {
            try
            {
                // Removes a row and updates its record. With isLocalDelete true, as
                // CommiteDeleteAlbum passes, the database row and the album's files are deleted.
                // With false, as sync passes, the record is kept and marked instead.
                var galleryAlbum = AlbumInfoList.FirstOrDefault(t => t.AlbumId.Equals(albumId));
                if (galleryAlbum == null)
                {
                    return;
                }
                var deleteReslut = true;
                // For a sync delete, an album that still has photos without a FileId, or not in
                // Normal state, keeps IsDelete 0 with Operation "0", and its row stays listed.
                // Otherwise the record gets IsDelete 2 and a null Operation.
                if (!isLocalDelete && GalleryUserControlViewModel.originalSource.Where(t => t.AlbumId.Equals(albumId) && (t.FileId == null || t.GalleryState != GalleryState.Normal)) != null)
                {
                    LogHelper.WriteTraceLog(ModuleType.Sync, UpLogType.AlbumDelete, GetType().Name, "Delete Album And AlbumId" + albumId);
                    var album = ListDBAlbums[galleryAlbum.AlbumId];
                    if (album != null)
                    {
                        if (GalleryUserControlViewModel.originalSource.Where(t => t.AlbumId.Equals(albumId) && (t.FileId == null || t.GalleryState != GalleryState.Normal)).Count() > 0)
                        {
                            LogHelper.WriteSyncLog("Has Uploading Files In This Album " + albumId);
                            album.IsDelete = 0;
                            album.Operation = "0";
                            deleteReslut = false;
                        }
                        else
                        {
                            album.IsDelete = 2;
                            album.Operation = null;
                        }
                        SQLiteDBHelper.Instance.UpdateObject(album, SaveManager.Instance.AlbumTrans);
                    }
                }
                else
                {
                    // A local delete removes the row with a DELETE that is not awaited. Single
                    // quotes in the id are doubled for the SQL literal.
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                        $"DELETE FROM Album WHERE AlbumId = '{galleryAlbum.AlbumId.Replace("'", "''")}'");
                }


                LogHelper.WriteTraceLog(ModuleType.Sync, UpLogType.AlbumDelete, GetType().Name, "Delete Album And AlbumId" + albumId);
                BiLogManager.Instance.OperateLog(UpLogType.AlbumDelete, new Dictionary<string, object> {
                            { "AlbumId",galleryAlbum.AlbumId }
                        });
                // The row stays listed when a sync delete was held back because of pending files.
                if (deleteReslut)
                {
                    if (isLocalDelete)
                    {
                        AppManager.Instance.Gallery.DeleteAlbumGalleryFiles(galleryAlbum.AlbumId, isLocalDelete);
                    }
                    DispatcherHelper.RunSync(new Action(() =>
                    {
                        if (SelectedAlbum != null)
                        {
                            // When the selected album is the one removed, and it is not Pictures,
                            // the selection moves to Pictures first, so the photo area does not
                            // keep showing a removed row.
                            if (!SelectedAlbum.AlbumId.Equals(DefaultSystemAlbumType.Pictures.ToString()) && SelectedAlbum.AlbumId.Equals(albumId))
                            {
                                InitAlbumStatus();
                                ChangeSelectAlbum(DefaultSystemAlbumType.Pictures.ToString());
                            }
                        }
                        AlbumInfoList.Remove(galleryAlbum);
                        AlbumMoveInfoList.Remove(galleryAlbum);
                    }));
                    if (ListDBAlbums.ContainsKey(galleryAlbum.AlbumId))
                    {
                        // The record stays in ListDBAlbums with IsDelete 1 for local deletes and 2
                        // for sync deletes, so VertifyCreate no longer counts its name as taken.
                        ListDBAlbums[galleryAlbum.AlbumId].IsDelete = isLocalDelete ? 1 : 2;
                    }
                }

                // Whenever the photo area shows anything other than Pictures afterwards, both the
                // selection and the photo area switch back to Pictures, even if a different album
                // was deleted.
                if (!object.Equals(_galleryUserControlViewModel.CurrentShowAlbumId, DefaultSystemAlbumType.Pictures.ToString()))
                {
                    SelectedAlbum = AlbumInfoList.FirstOrDefault(t => t.AlbumId.Equals(DefaultSystemAlbumType.Pictures.ToString()));
                    _galleryUserControlViewModel.ChangeAlbum(DefaultSystemAlbumType.Pictures.ToString());
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.AlbumDelete, new Dictionary<string, object> {
                            { "DeleteDisplayAlbum",ex.Message}
                        });
            }
        }

        /// <summary>
        /// 鼠标左键按下目的是为了防止关闭移动列表
        /// </summary>
        /// <param name="albumTitle">albumTitle</param>
        private void MouseLeftButtonDown(object albumTitle)
        {
            // isChangeToLastSelected marks the selection reset done below. The next call only
            // clears the flag and returns.
            if (SelectedAlbum == null || isChangeToLastSelected)
            {
                isChangeToLastSelected = false;
                return;
            }
            // Clicking a header row (the more-albums header or the system header) restores the
            // previous selection instead of selecting the header.
            if (SelectedAlbum.ItemType == 0)
            {
                //记录上次选中的相册
                var moreTitle = Application.Current.FindResource("GalleryWindowLeft_MoreAlbum") as string;
                var titleSys = Application.Current.FindResource("GalleryWindowLeft_SysAlbum") as string;
                if (moreTitle.Equals(SelectedAlbum.AlbumTitle) || titleSys.Equals(SelectedAlbum.AlbumTitle))
                {
                    isChangeToLastSelected = true;
                    SelectedAlbum = LastSelectedAlbum;
                }

                return;
            }
            isChangeToLastSelected = false;
            // Status tips in the photo area are shown only for Pictures.
            if (DefaultSystemAlbumType.Pictures.ToString().Equals(SelectedAlbum?.AlbumId))
            {
                _galleryUserControlViewModel.StatusTips = Visibility.Visible;
            }
            else
            {
                _galleryUserControlViewModel.StatusTips = Visibility.Collapsed;
            }

            InitAlbumStatus();
            // A row without a header becomes the new highlighted selection. A header row falls
            // back to LastSelectedAlbum.
            if (SelectedAlbum.ShowAlbumTypeHeader == Visibility.Collapsed)
            {
                if (LastSelectedAlbum != null)
                {
                    LastSelectedAlbum.IsSelectedItem = false;
                }

                SelectedAlbum.IsSelectedItem = true;
                LastSelectedAlbum = SelectedAlbum;
            }
            else
            {
                SelectedAlbum = LastSelectedAlbum;
            }
            AppManager.Instance.GalleryAlbums.OperateAlbumChangeLog(OperateType.ButtonChick, null, OprTypeDelayedFlag.Immediate);
            // Passing true makes ChangeSelectAlbum load the album's photos into the photo area.
            ChangeSelectAlbum(SelectedAlbum.AlbumId, true);
        }

        /// <summary>
        /// 初始化全部状态
        /// </summary>
        private void InitAlbumStatus()
        {
            // Restores the add icon on the more-albums header and clears the highlight on the
            // previous selection. The caller highlights the new selection.
            _moreAlbum.ShowRightImg = Visibility.Visible;
            if (LastSelectedAlbum == null)
            {
                return;
            }

            LastSelectedAlbum.IsSelectedItem = false;
        }

        /// <summary>
        /// 操作图片
        /// </summary>
        /// <param name="operateType"></param>
        private void OperatePhoto(GalleryOperateType operateType)
        {
            // Each action switches its icon fill to the hover brush and hands the work to the
            // gallery manager. Download passes false to DownloadSelectPhotos, while DownloadAll
            // calls it without an argument and so uses the parameter's default.
            switch (operateType)
            {
                case GalleryOperateType.Upload:
                    UploadPathFill = Application.Current.FindResource("BlueIconHoverBrush") as SolidColorBrush;
                    // Upload receives the selected AlbumId, or an empty string when nothing is
                    // selected.
                    GalleryUploadAction?.Invoke(SelectedAlbum == null ? "" : SelectedAlbum.AlbumId);
                    break;

                case GalleryOperateType.Download:
                    DownloadPathFill = Application.Current.FindResource("BlueIconHoverBrush") as SolidColorBrush;
                    AppManager.Instance.Gallery.DownloadSelectPhotos(false);
                    break;
                case GalleryOperateType.DownloadAll:
                    AppManager.Instance.Gallery.DownloadSelectPhotos();
                    break;

                case GalleryOperateType.Delete:
                    DeletePathFill = Application.Current.FindResource("BlueIconHoverBrush") as SolidColorBrush;
                    // In the default-album-3 album, delete becomes DeleteEntity with a
                    // permanent-delete log. Everywhere else the Delete type is passed on
                    // unchanged.
                    if (SelectedAlbum != null && "default-album-3".Equals(SelectedAlbum.AlbumId))
                    {
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BasicPermanentlyDelete, OperateType.ButtonChick);
                        AppManager.Instance.Gallery.DeleteOrRestoreGalleryFiles(GalleryOperateType.DeleteEntity);
                    }
                    else
                    {
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RecycleDelete, OperateType.ButtonChick);
                        AppManager.Instance.Gallery.DeleteOrRestoreGalleryFiles(operateType);
                    }

                    break;

                case GalleryOperateType.RestoreRecycle:
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RecycleRestore, OperateType.ButtonChick);
                    RecyclePathFill = Application.Current.FindResource("BlueIconHoverBrush") as SolidColorBrush;
                    AppManager.Instance.Gallery.DeleteOrRestoreGalleryFiles(operateType);
                    break;
            }
        }

        /// <summary>
        /// 新增相册
        /// </summary>
        /// <param name="albumName">相册名称</param>
        /// <param name="isUpload">是否是上传后新增</param>
        private GalleryAlbum InsertAlbumFromOtherList(string albumName, bool isUpload = false)
        {
            try
            {
                // Add mode is set first so that VertifyCreate treats an existing name as a
                // duplicate.
                _albumOperateType = AlbumOperateType.Add;
                if (!VertifyCreate(albumName))
                {
                    _albumOperateType = AlbumOperateType.Normal;
                    InitSelectAlbumStatus();
                    return null;
                }
                var album = SubmitAlbumInfo(albumName);
                if (album != null)
                {
                    AlbumTitle = string.Empty;
                    _albumOperateType = AlbumOperateType.Normal;
                    var galleryAlbum = new GalleryAlbum {
                        AlbumId = album.AlbumId,
                        AlbumTitle = album.AlbumName,
                        CreateTime = album.CreateTime,
                        IsSelectedItem = false,
                        Lpath = album.Lpath,
                        ItemType = 1,
                        ShowVisibility = Visibility.Visible,
                        ShowEdit = Visibility.Collapsed,
                        DefaultImageSvgSource = defalutImage
                    };
                    // The new row goes right after _moreAlbum, the newest position among user
                    // albums.
                    var lastItemIndex = AlbumInfoList.IndexOf(_moreAlbum) + 1;
                    AlbumInfoList.Insert(lastItemIndex, galleryAlbum);
                    LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.AlbumCreate,
                        GetType().Name, "InsertAlbumFromOtherList", "Add album from upload or move and AlbumId: " + galleryAlbum.AlbumId);
                    BiLogManager.Instance.OperateLog(UpLogType.AlbumCreate, new Dictionary<string, object> {
                            { "InsertAlbumFromOtherList","Add album from upload or move and AlbumId: " + galleryAlbum.AlbumId }
                        });
                    // After an upload-triggered create, the new album is selected. Otherwise the
                    // selected photos are moved into it, after GetLocker is called for the move
                    // event type.
                    if (isUpload)
                    {
                        ChangeSelectAlbum(album.AlbumId);
                    }
                    else
                    {
                        OperationLogActionWithLock<OperateBisicEventType>.GetLocker(OperateBisicEventType.BasicMoveMagazine);
                        AppManager.Instance.Gallery.MoveGalleryFiles(album.AlbumId, false, true);
                    }

                    LoadAlbumMoveInfoList();
                    return galleryAlbum;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "InsertAlbumFromOtherList",ex.Message}
                        });
            }

            return null;
        }

        /// <summary>
        /// 初始化移动状态
        /// </summary>
        private void InitMoveState()
        {
            // Returns the move popup to its first page: an empty name, the album list visible
            // (which hides the add form) and no target chosen.
            AlbumTitle = string.Empty;
            ShowMovePhotoList = Visibility.Visible;
            SelectedMoveAlbum = null;
        }

        /// <summary>
        /// 移动添加相册
        /// </summary>
        /// <param name="albumTitle"></param>
        private void MoveAddAlbum(object albumTitle)
        {
            // string.Concat turns a null parameter into an empty string, so the checks below never
            // see null.
            var albumName = string.Concat(albumTitle);

            // If the name still has text after forbidden characters are stripped, the album is
            // created and photos are moved into it. Otherwise the popup reopens on the add-album
            // form with the text cleared.
            var temp = VertifyAlbumNameIllegal(albumName);
            if (temp.Length > 0)
            {
                albumName = temp;
                AlbumTitle = string.Empty;
                IsOpenPopup = false;
                InsertAlbumFromOtherList(albumName);
                return;
            }

            // Setting false and then true makes sure the open state changes and raises a
            // notification, even if it was already true.
            IsOpenPopup = false;
            IsOpenPopup = true;
            AlbumTitle = string.Empty;
            ShowMovePhotoList = Visibility.Collapsed;
            ShowMoveAddAlbum = Visibility.Visible;
        }
        /// <summary>
        /// Moves the album enter key.
        /// </summary>
        /// <param name="albumTitle">The album title.</param>
        private void MoveAlbumEnterKey(object albumTitle)
        {
            // Enter with empty or null text is ignored.
            if (!string.IsNullOrEmpty(albumTitle?.ToString()))
            {
                MoveAddAlbum(albumTitle);
            }
        }
        /// <summary>
        /// 移动选择的相册更改
        /// </summary>
        /// <param name="obj"></param>
        private void MoveAlbumList_SelectionChanged(object obj)
        {
            // A null selection, as after InitMoveState, does nothing. Otherwise the photos are
            // moved and the popup closes.
            if (SelectedMoveAlbum == null)
            {
                return;
            }

            AppManager.Instance.Gallery.MoveGalleryFiles(SelectedMoveAlbum.AlbumId, false, true);
            IsOpenPopup = false;
        }
        /// <summary>
        /// Menus the gallery move.
        /// </summary>
        /// <param name="item">The item.</param>
        public void MenuGalleryMove(GalleryAlbum item)
        {
            AppManager.Instance.Gallery.MoveGalleryFiles(item.AlbumId, false, true);
        }

        /// <summary>
        /// 菜单中点 迁移图片
        /// </summary>
        public void MenuMoveGallery()
        {
            if (OpenGalleryMoveDialogAction != null)
                OpenGalleryMoveDialogAction();
        }

        /// <summary>
        /// 移动中添加相册操作页面
        /// </summary>
        public void AddMoveAlbum()
        {
            ShowMovePhotoList = Visibility.Collapsed;
            AddMoveAlbumAction?.Invoke();
        }

        /// <summary>
        /// Btns the move click.
        /// </summary>
        public void BtnMoveClick()
        {
            // Logs the move button press, asks the view to open the move dialog, and then tells
            // listeners to reset their button states.
            MovePathFill = Application.Current.FindResource("BlueIconHoverBrush") as SolidColorBrush;
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BasicMoveMagazine, OperateType.ButtonChick, 0);
            MenuMoveGallery();
            Messenger.Instance().Notify("InitializeButtonStatusCommand");
        }
        /// <summary>
        /// 移动中提交添加相册
        /// </summary>
        /// <param name="albumTitle"></param>
        public void MoveCommitAddAlbum(object albumTitle)
        {
            // The popup is reset before the album is created, which clears AlbumTitle. The name
            // comes from the parameter, so it is not lost.
            InitMoveState();
            IsOpenPopup = false;
            MoveAddAlbum(albumTitle);
        }

        /// <summary>
        /// 移动中取消移动相册
        /// </summary>
        public void MoveCancel()
        {
            InitMoveState();
            IsOpenPopup = false;
        }

        /// <summary>
        /// 文件夹名称非法校验
        /// </summary>
        /// <param name="albumName">albumName</param>
        /// <returns></returns>
        public string VertifyAlbumNameIllegal(string albumName)
        {
            // Removes every forbidden character except space, then trims. For example, " My:Album.
            // " becomes "MyAlbum", and "[..]" becomes an empty string, which callers treat as an
            // invalid name.
            var temp = albumName;
            var ordinaryString = " \" . \\ / : * ? < > | [ ] { }";
            for (var i = 0; i < ordinaryString.Length; i++)
            {
                var perChar = ordinaryString[i];
                if (perChar != ' ')
                {
                    temp = temp.Replace(perChar.ToString(), "");
                }
            }

            temp = temp.Trim();
            return temp;
        }

        /// <summary>
        /// 文件夹名称非法校验
        /// </summary>
        /// <param name="albumName">albumName</param>
        /// <returns></returns>
        public bool VertifyCreate(string albumName)
        {
            // Returns false for an empty name, a reserved name, or a duplicate among albums with
            // IsDelete 0, and reports the error through CreateErrorAction or ShowMessage. If an
            // exception occurs, it is logged and the name is accepted.
            if (string.IsNullOrEmpty(albumName))
            {
                return false;
            }

            var strAlbumName = albumName.Trim();
            try
            {
                if (ListDBAlbums == null)
                {
                    CreateErrorAction?.Invoke(Application.Current.FindResource("Error_GetAlbums") as string);
                    return false;
                }

                if (strAlbumName.Equals(Application.Current.FindResource("Album_/Galvorio/MagazineUnlock") as string))
                {
                    CreateErrorAction?.Invoke(Application.Current.FindResource("Album_NameCannotCreateError") as string);
                    return false;
                }
                // The comparison is exact and case-sensitive against the stored names, using the
                // trimmed candidate.
                var tempList = ListDBAlbums.Values.Where(t => t.AlbumName == strAlbumName && t.IsDelete == 0).ToList();
                if (tempList.Count() > 0)
                {
                    if (_albumOperateType == AlbumOperateType.Add)
                    {
                        ShowMessage(Application.Current.FindResource("Error_CreateSameAlbums") as string);
                        return false;
                    }
                    else if (_albumOperateType == AlbumOperateType.Rename)
                    {
                        // A rename is rejected only when another album holds the name, so renaming
                        // Trip to Trip passes.
                        if (tempList.Where(t => t.AlbumId != SelectedAlbum.AlbumId).Count() > 0)
                        {
                            ShowMessage(Application.Current.FindResource("Error_CreateSameAlbums") as string);
                            return false;
                        }
                    }
                    else
                    {
                        // In any other mode a matching name is rejected and the mode is logged.
                        ShowMessage(Application.Current.FindResource("Error_CreateSameAlbums") as string);
                        LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                        GetType().Name, "VertifyCreate", "AlbumOperateType is edit");
                        BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                                { "VertifyCreate","AlbumOperateType is edit"}
                            });
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "VertifyCreate",ex.Message}
                        });
            }

            return true;
        }

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        protected void ShowMessage(string msg)
        {
            // The error event is raised asynchronously on the dispatcher rather than inline on the
            // calling thread.
            DispatcherHelper.RunAsync(new Action(() =>
            {
                CreateErrorAction?.Invoke(msg);
            }));
        }

        /// <summary>
        /// Downloads the thumbnail helper HasDown load event.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        private void DownloadThumbnailHelper_HasDownLoadEvent(string uniqueId)
        {
            try
            {
                // Finds a non-system row whose cover file matches the downloaded id, by UniqueId
                // or by Guid.
                var album = AlbumInfoList.FirstOrDefault(x =>
                {
                    if (x.CoverGalleryFile != null)
                    {
                        if (
                            (Equals(uniqueId, x.CoverGalleryFile.UniqueId) ||
                             Equals(uniqueId, x.CoverGalleryFile.Guid)))
                        {
                            return x.ItemType != 2;
                        }
                    }

                    return false;
                });

                if (album != null && album.CoverGalleryFile != null)
                {
                    if (album.ItemType == 2)
                    {
                        return;
                    }

                    // The file is read and decoded on the dispatcher. Freeze makes the bitmap
                    // read-only so it can be shared across threads, and CutImage then crops it to
                    // a square.
                    DispatcherHelper.RunAsync(new Action(() =>
                    {
                        try
                        {
                            // Only the cache file named by the event id is tried here.
                            if (File.Exists(ShareData.CacheThumbNailFolder + uniqueId))
                            {
                                LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.GalleryThumbnailDownload, GetType().Name, "DownloadThumbnailHelper_HasDownLoadEvent", "path:" + ShareData.CacheThumbNailFolder + uniqueId);
                                var image = new BitmapImage();
                                image.BeginInit();
                                image.StreamSource =
                                    new MemoryStream(
                                        FileHelper.GetFileData(ShareData.CacheThumbNailFolder + uniqueId));
                                image.EndInit();
                                image.Freeze();
                                album.AlbumImageSource = CutImage(image);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex.Message);
                            BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "DownloadThumbnailHelper_HasDownLoadEvent", ex.Message}
                        });
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "DownloadThumbnailHelper_HasDownLoadEvent",ex.Message}
                        });
            }
        }


        /// <summary>
        /// Downloads the thumbnai lhelper down load fail event.
        /// </summary>
        /// <param name="galleryFile">The gallery file.</param>
        private void DownloadThumbnailHelper_DownLoadFailEvent(GalleryFile galleryFile)
        {
            try
            {
                // Picks a fallback cover: the first non-recycled file of the same album that is
                // older than the failed one. It is used only when the album still has a cover file
                // but no image.
                var gf = GalleryUserControlViewModel.originalSource.FirstOrDefault(t =>
                    !t.IsRecycle && t.AlbumId.Equals(galleryFile.AlbumId) && t.CreateTime < galleryFile.CreateTime);
                if (gf != null)
                {
                    var album = AlbumInfoList.FirstOrDefault(t => t.AlbumId.Equals(galleryFile.AlbumId));
                    if (album != null)
                    {
                        if (album.CoverGalleryFile != null && album.AlbumImageSource == null)
                        {
                            album.CoverGalleryFile = gf;
                            SetAlbumCoverImage(album);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "DownloadThumbnailHelper_DownLoadFailEvent", ex.Message}
                        });
            }
        }

        /// <summary>
        /// 新建相册
        /// </summary>
        /// <param name="albumName">相册名称</param>
        /// <param name="isUpload">是否是上传后新增</param>
        public GalleryAlbum AddAlbum(string albumName, bool isUpload = false)
        {
            return InsertAlbumFromOtherList(albumName, isUpload);
        }

        /// <summary>
        /// 展示相册选择框
        /// </summary>
        /// <param name="isNeedSelectFile">是否需要选择相片Window</param>
        public void ShowSelectAlbumsWindow(bool isNeedSelectFile)
        {
            // true starts the upload flow without a preset album; false only shows the album
            // picker.
            if (isNeedSelectFile)
            {
                GalleryUploadAction?.Invoke(string.Empty);
            }
            else
            {
                ShowSelectAlbumsWindowAction?.Invoke();
            }
        }

        /// <summary>
        /// 全选事件
        /// </summary>
        /// <param name="canDownloadMove">canDownloadMove</param>
        public void CanDownloadMoveGallery(bool canDownloadMove)
        {
            // Selection changes are ignored in the detail view, whose buttons
            // GalleryGoToNextOrBackStep sets.
            if (CurrentGalleryStatus == CurrentGalleryStatus.Detail)
            {
                return;
            }

            DownloadIsEnabled = canDownloadMove;
            DeleteIsEnabled = canDownloadMove;
            if (SelectedAlbum != null)
            {
                // Move stays off for albums in CANNOTMOVESYSTEMALBUMIDS, whatever the selection.
                MoveIsEnabled = GlobalConstDescription.CANNOTMOVESYSTEMALBUMIDS.Contains(SelectedAlbum.AlbumId) ? false : canDownloadMove;
            }
        }

        /// <summary>
        /// 一开始加载相册列表的时候设置按钮是否可用
        /// </summary>
        private void InitToolButtonStatus()
        {
            UploadIsEnabled = true;
            DeleteIsEnabled = false;
            DownloadIsEnabled = false;
            MoveIsEnabled = false;
        }


        /// <summary>
        /// 详情界面 显示操作按钮
        /// </summary>
        private void DetailOrContinuousToolStatus(bool isEnable = true, bool InCanMoveAlbums = false)
        {
            // Shows the zoom view and sets the buttons for a single-photo view. Download is on and
            // upload off; delete follows isEnable, and move follows isEnable unless the album
            // cannot be moved.
            DetailZoomVisibility = Visibility.Visible;
            DeleteIsEnabled = isEnable;
            DownloadIsEnabled = true;
            MoveIsEnabled = InCanMoveAlbums ? false : isEnable;
            UploadIsEnabled = false;
        }

        /// <summary>
        /// 查看连贯 详情表显界面
        /// </summary>
        /// <param name="currentGalleryStatus">currentGalleryStatus</param>
        /// <param name="isBack">operateTypeok</param>
        public void GalleryGoToNextOrBackStep(CurrentGalleryStatus currentGalleryStatus, bool isBack)
        {
            // Flags are reset first and then set per state. Entering Detail with isBack true
            // enables delete and move (unless the album cannot be moved) and hides download-all.
            // Continuous with isBack true disables them and shows download-all for Pictures.
            _galleryUserControlViewModel.CurrentGalleryStatus = currentGalleryStatus;
            // 设置按钮默认按钮状态
            InitToolButtonStatus();
            switch (currentGalleryStatus)
            {
                case CurrentGalleryStatus.Detail:
                    CurrentGalleryStatus = CurrentGalleryStatus.Detail;
                    DetailOrContinuousToolStatus(isBack, GlobalConstDescription.CANNOTMOVESYSTEMALBUMIDS.Contains(SelectedAlbum.AlbumId));
                    ShowDownloadAll(false, true);
                    break;

                case CurrentGalleryStatus.Continuous:
                    CurrentGalleryStatus = CurrentGalleryStatus.Continuous;
                    DetailOrContinuousToolStatus(!isBack, GlobalConstDescription.CANNOTMOVESYSTEMALBUMIDS.Contains(SelectedAlbum.AlbumId));
                    ShowDownloadAll(true, true);
                    break;

                case CurrentGalleryStatus.Normal:
                    CurrentGalleryStatus = CurrentGalleryStatus.Normal;
                    // Going back to Normal hides the zoom view. Moving forward into Normal shows
                    // it with all the buttons it controls enabled.
                    if (isBack)
                    {
                        DetailZoomVisibility = Visibility.Collapsed;
                        ShowDownloadAll(true, true);
                    }
                    else
                    {
                        DetailOrContinuousToolStatus(true, GlobalConstDescription.CANNOTMOVESYSTEMALBUMIDS.Contains(SelectedAlbum.AlbumId));
                        ShowDownloadAll(false, true);
                    }

                    break;
            }
        }

        /// <summary>
        /// Shows the download all.
        /// </summary>
        /// <param name="isShowGalleryStatus">if set to <c>true</c> [is show gallery status].</param>
        /// <param name="isEnable">if set to <c>true</c> [is enable].</param>
        public void ShowDownloadAll(bool isShowGalleryStatus, bool isEnable)
        {
            if (SelectedAlbum != null)
            {
                if (DefaultSystemAlbumType.Pictures.ToString().Equals(SelectedAlbum.AlbumId))
                {
                    DownloadAllVisibility = isShowGalleryStatus ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    DownloadAllVisibility = Visibility.Collapsed;
                }
            }
            else
            {
                DownloadAllVisibility = Visibility.Collapsed;
            }

            // The enable state is set independently of visibility.
            DownloadAllIsEnable = isEnable;
        }


        /// <summary>
        ///插入图集到相
        /// </summary>
        private void InsertSystemAlbumTypeItem()
        {
            try
            {
                // The system header is a header row (ItemType 0) with an empty AlbumId and no
                // icon, inserted synchronously on the dispatcher.
                systemGalleryTypeItem = AssignAlbumInfo(Application.Current.FindResource("GalleryWindowLeft_SysAlbum").ToString(), string.Empty, 0, string.Empty, null, string.Empty, Visibility.Collapsed);
                DispatcherHelper.RunSync(new Action(() =>
                {
                    var lastItemIndex = 0;
                    //移动相册的listbox中系统相册分割线要在相册之后
                    if (pictureGalleryAlbum != null && AlbumInfoList.IndexOf(pictureGalleryAlbum) >= 0)
                    {
                        // When Pictures is listed, the header goes to index 2, after Pictures and
                        // RecentlyUpload; otherwise it goes to the top.
                        lastItemIndex = 2;
                    }

                    AlbumInfoList?.Insert(lastItemIndex, systemGalleryTypeItem);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "InsertSystemAlbumTypeItem",ex.Message}
                        });
            }
        }

        /// <summary>
        /// 从SyncHelper插入隐藏相册到相册列表 增加专题图集
        /// </summary>
        /// <param name="defaultSystemAlbumType">默认图集类型</param>
        /// <param name="index">插入位置</param>
        /// <param name="isMovelist">列表类型</param>
        /// <param name="galleryAlbum">要插入的图集</param>
        private void InsertDefaultAlbum(DefaultSystemAlbumType defaultSystemAlbumType, int index, GalleryAlbum galleryAlbum, bool isMovelist = false)
        {
            try
            {
                // A negative index from InsertDefaultAlbumInOrder means the album is already
                // recorded or has no rank, and nothing is inserted.
                if (index < 0)
                {
                    return;
                }

                // The system header is created lazily, by the first default album that arrives.
                if (systemGalleryTypeItem == null)
                {
                    LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.GalleryAlbums,
                        GetType().Name, "InsertDefaultAlbum", "InsertSystemGalleryTypeItem From SyncHelper");
                    BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "InsertDefaultAlbum","InsertSystemGalleryTypeItem From SyncHelper" }
                        });
                    InsertSystemAlbumTypeItem();
                }

                DispatcherHelper.RunSync(new Action(() =>
                {
                    // Move-list inserts skip albums that are in the main list, so only defaults
                    // hidden from the main list are added here.
                    if (isMovelist)
                    {
                        if (galleryAlbum != null)
                        {
                            if (AlbumInfoList.Count(t => galleryAlbum.AlbumId.Equals(t.AlbumId)) == 0)
                            {
                                AlbumMoveInfoList.Insert(index, galleryAlbum);
                            }
                        }
                    }
                    else if (galleryAlbum != null)
                    {
                        galleryAlbum.DefaultSystemAlbumType = defaultSystemAlbumType;
                        // An album already listed under its id is not inserted a second time.
                        if (AlbumInfoList.Count(t => galleryAlbum.AlbumId.Equals(t.AlbumId)) == 0)
                        {
                            AlbumInfoList.Insert(index, galleryAlbum);
                            // Lpath-matched defaults are removed right after insertion. They stay
                            // only in DefaultAlbums and reach the move list through
                            // LoadAlbumMoveInfoList.
                            if (GlobalConstDescription.DEFAULTSYSTEMALBUMLPATHS.Contains(galleryAlbum.Lpath))
                            {
                                AlbumInfoList.Remove(galleryAlbum);
                            }
                        }
                    }
                    else
                    {
                        // A null album with isMovelist false removes the listed row of that
                        // default type instead.
                        RemoveSystemAlbumListItem(defaultSystemAlbumType);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "InsertDefaultAlbum",ex.Message}
                        });
            }
        }

        /// <summary>
        /// 插入/移除【虚拟图集】
        /// </summary>
        /// <param name="defaultSystemAlbumType">默认系统相册</param>
        /// <param name="isShow">是否删除</param>
        public void RefreshVirtualSystemAlbumList(DefaultSystemAlbumType defaultSystemAlbumType, bool isShow)
        {
            try
            {
                // Shows or hides one virtual album type. Showing is skipped when a row of that
                // type already exists.
                if (isShow)
                {
                    if (AlbumInfoList.Where(t => t.DefaultSystemAlbumType == defaultSystemAlbumType).Count() > 0)
                    {
                        return;
                    }

                    switch (defaultSystemAlbumType)
                    {
                        case DefaultSystemAlbumType.Image:
                            var allPicTitle = Application.Current.FindResource("default-album-all-photos").ToString();
                            var galleryAlbum1 = AssignAlbumInfo(allPicTitle, DefaultSystemAlbumType.Image.ToString(), 2, string.Empty);
                            // Virtual rows use the enum name as AlbumId and have no lpath. Their
                            // position comes from the rank of that id.
                            InsertDefaultAlbum(defaultSystemAlbumType, InsertDefaultAlbumInOrder(galleryAlbum1, galleryAlbum1.AlbumId), galleryAlbum1);
                            break;

                        case DefaultSystemAlbumType.Favorite:
                            var favoriteTitle = Application.Current.FindResource("default-album-favorite").ToString();
                            var galleryAlbum2 = AssignAlbumInfo(favoriteTitle, DefaultSystemAlbumType.Favorite.ToString(), 2, string.Empty, null, "Svg_DefaultAlbum_default-album-virtual-favorite");
                            InsertDefaultAlbum(defaultSystemAlbumType, InsertDefaultAlbumInOrder(galleryAlbum2, galleryAlbum2.AlbumId), galleryAlbum2);
                            break;

                        case DefaultSystemAlbumType.Video:
                            var videoTitle = Application.Current.FindResource("default-album-virtual-video").ToString();
                            var galleryAlbum3 = AssignAlbumInfo(videoTitle, DefaultSystemAlbumType.Video.ToString(), 2, string.Empty, null, "Svg_DefaultAlbum_default-album-virtual-video");
                            InsertDefaultAlbum(defaultSystemAlbumType, InsertDefaultAlbumInOrder(galleryAlbum3, galleryAlbum3.AlbumId), galleryAlbum3);
                            break;
                    }
                }
                else
                {
                    RemoveSystemAlbumListItem(defaultSystemAlbumType);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "RefreshVirtualSystemAlbumList",ex.Message}
                        });
            }
        }

        /// <summary>
        /// 设置AlbumCoverImage
        /// </summary>
        /// <param name="galleryAlbum">galleryAlbum</param>
        private void SetAlbumCoverImage(GalleryAlbum galleryAlbum)
        {
            // Covers are set only for non-system albums that have a cover file. System ids and
            // default lpaths keep their icons.
            if (galleryAlbum == null || galleryAlbum.CoverGalleryFile == null ||
                GlobalConstDescription.DEFAULTSYSTEMALBUMIDS.Contains(galleryAlbum.AlbumId) || GlobalConstDescription.DEFAULTSYSTEMALBUMLPATHS.Contains(galleryAlbum.Lpath))
            {
                return;
            }

            string strPath;
            strPath = ShareData.CacheThumbNailFolder;
            var strGuid = galleryAlbum.CoverGalleryFile.Guid;
            var strUniqueId = galleryAlbum.CoverGalleryFile.UniqueId;

            var uniqueImagePath = strPath + strUniqueId;
            var guidImagePath = strPath + strGuid;
            var exist = false;
            // The thumbnail cache is checked by UniqueId first and then by Guid, and the first
            // file that exists is loaded.
            if (File.Exists(uniqueImagePath))
            {
                strPath = uniqueImagePath;
                exist = true;
            }
            else if (File.Exists(guidImagePath))
            {

                strPath = guidImagePath;
                exist = true;
            }
            else
            {
                strPath = string.Empty;
            }
            if (!string.IsNullOrEmpty(strPath) && exist)
            {
                LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.GalleryThumbnailDownload, GetType().Name, "SetAlbumCoverImage", "path:" + strPath);
                DispatcherHelper.RunSync(
                    new Action(() =>
                    {
                        try
                        {
                            var image = new BitmapImage();
                            image.BeginInit();
                            // With OnLoad the whole stream is read during EndInit, and Freeze lets
                            // the finished bitmap be used from any thread.
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.StreamSource =
                                new MemoryStream(
                                    FileHelper.GetFileData(strPath));

                            image.EndInit();
                            image.Freeze();
                            galleryAlbum.AlbumImageSource = CutImage(image);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex.Message);
                            BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "SetAlbumCoverImage",ex.Message}
                        });
                        }
                    }));
            }
            else if (galleryAlbum.CoverGalleryFile.GalleryState != GalleryState.Deleted)// 如果没有下载缩略图且不是删除的文件，加载下载缩略图下载队列
            {
                // A missing thumbnail of a file not marked Deleted is queued for download. The
                // download events then reload the cover in
                // DownloadThumbnailHelper_HasDownLoadEvent.
                DownloadThumbnailHelper.AddTask(galleryAlbum.CoverGalleryFile);
            }
        }

        /// <summary>
        /// CutImage
        /// </summary>
        /// <param name="imageSource">imageSource</param>
        /// <returns>ImageSource</returns>
        private ImageSource CutImage(BitmapImage imageSource)
        {
            // Crops the centre square of the image. DIP sizes are used when Width does not exceed
            // PixelWidth, and pixel sizes otherwise. For example, 300 by 200 gives a 200 by 200
            // rect at x 50, and 200 by 300 gives one at y 50. A square image is returned
            // uncropped.
            BitmapSource bitmapsourceSource = imageSource;
            try
            {
                if (imageSource.Width <= imageSource.PixelWidth)
                {
                    if (imageSource.Width > imageSource.Height)
                    {
                        // Both checks use the original sizes, so at most one of them crops.
                        bitmapsourceSource = CutImage(bitmapsourceSource, new Int32Rect((int)(imageSource.Width / 2 - imageSource.Height / 2), 0, (int)imageSource.Height, (int)imageSource.Height));
                    }

                    if (imageSource.Width < imageSource.Height)
                    {
                        bitmapsourceSource = CutImage(bitmapsourceSource, new Int32Rect(0, (int)(imageSource.Height / 2 - imageSource.Width / 2), (int)imageSource.Width, (int)imageSource.Width));
                    }
                }
                else
                {
                    if (imageSource.PixelWidth > imageSource.PixelHeight)
                    {
                        bitmapsourceSource = CutImage(bitmapsourceSource, new Int32Rect((imageSource.PixelWidth / 2) - imageSource.PixelHeight / 2, 0, imageSource.PixelHeight, imageSource.PixelHeight));
                    }

                    if (imageSource.PixelWidth < imageSource.PixelHeight)
                    {
                        bitmapsourceSource = CutImage(bitmapsourceSource, new Int32Rect(0, imageSource.PixelHeight / 2 - imageSource.PixelWidth / 2, imageSource.PixelWidth, imageSource.PixelWidth));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "CutImage",ex.Message}
                        });
            }

            return bitmapsourceSource;
        }

        /// <summary>
        /// CutImage
        /// </summary>
        /// <param name="bitmapSource">bitmapSource</param>
        /// <param name="cut">cut</param>
        /// <returns>BitmapSource</returns>
        public static BitmapSource CutImage(BitmapSource bitmapSource, Int32Rect cut)
        {
            try
            {
                // Stride is the number of bytes per row of the cut. At 32 bits per pixel and a
                // width of 200 it is 800, and the buffer holds 200 rows of 800 bytes.
                var stride = (bitmapSource.Format.BitsPerPixel * cut.Width) / 8;
                var data = new byte[cut.Height * stride];
                bitmapSource.CopyPixels(cut, data, stride, 0);
                // When the stride equals the cut width or height, the source is returned
                // unchanged. Otherwise a new Bgr32 bitmap is built from the copied pixels. Any
                // error also returns the source.
                return stride == cut.Width || stride == cut.Height
                    ? bitmapSource
                    : BitmapSource.Create(cut.Width, cut.Height, 0, 0, PixelFormats.Bgr32,
                        null, data, stride);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "CutImage1", ex.Message}
                        });
                return bitmapSource;
            }
        }

        /// <summary>
        /// 插入隐藏相册
        /// </summary>
        /// <param name="albumId">相册ID</param>
        /// <param name="key">缓存key</param>
        private void AssignDefaultSystemAlbum(string albumId, string key)
        {
            try
            {
                GalleryAlbum defaultAlbum;
                // Reuses the DefaultAlbums row if one exists; otherwise it builds one titled from
                // the Album_<key> resource.
                if (DefaultAlbums.FindIndex(t => albumId.Equals(t.AlbumId)) < 0)
                {
                    var strTitle = Application.Current.FindResource("Album_" + key) as string;
                    var imaageSourceKey = Application.Current.FindResource("Svg_DefaultAlbum_" + key);
                    defaultAlbum = AssignAlbumInfo(strTitle, albumId, 2, key, null, "Svg_DefaultAlbum_" + key);
                }
                else
                {
                    defaultAlbum = DefaultAlbums.FirstOrDefault(t => albumId.Equals(t.AlbumId));
                }

                // Only an unlisted album is inserted, and only when its id or lpath maps to a
                // default type. default(DefaultSystemAlbumType) stands for no mapping.
                if (AlbumInfoList.FirstOrDefault(t => albumId.Equals(t.AlbumId)) == null)
                {
                    var defaultSystemAlbumType = default(DefaultSystemAlbumType);
                    if (GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH.ContainsKey(albumId))
                    {
                        defaultSystemAlbumType = GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH[albumId];
                    }
                    else if (GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH.ContainsKey(ListDBAlbums[albumId].Lpath))
                    {
                        defaultSystemAlbumType = GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH[ListDBAlbums[albumId].Lpath];
                    }

                    if (defaultSystemAlbumType != default(DefaultSystemAlbumType))
                    {
                        defaultAlbum.DefaultSystemAlbumType = defaultSystemAlbumType;
                        // The insertion is queued asynchronously and needs a positive index.
                        InsertDefaultItemToAlbumInfoList(defaultAlbum, InsertDefaultAlbumInOrder(defaultAlbum, key));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "AssignDefaultSystemAlbum",ex.Message}
                        });
            }
        }

        /// <summary>
        /// 刷新默认的相册列表缩略图
        /// </summary>
        /// <param name="operateType">operateType</param>
        /// <param name="action">action</param>
        /// <param name="model">model</param>
        /// <param name="albumId">albumId</param>
        public void RefreshAlbumList(AlbumOperateType operateType, NotifyCollectionChangedAction action,
            GalleryFile model, string albumId)
        {
            try
            {
                // Keeps album rows and covers in step with photo changes. An Add operateType first
                // creates the default-album-3 row once. The action then decides the cover change:
                // Add may restore a synced album and keeps the newest cover, while Move and Remove
                // replace or clear it.
                if (AlbumInfoList == null)
                {
                    return;
                }
                if (AlbumOperateType.Add.Equals(operateType))
                {
                    // A non-null _deleteAlbum means the row already exists, either from the load
                    // or from an earlier call.
                    if (_deleteAlbum != null)
                    {
                        return;
                    }

                    // The new record has AlbumType "4" and no lpath. It is persisted without
                    // awaiting and inserted just before _moreAlbum.
                    var album = new Album() {
                        AlbumId = "default-album-3",
                        AlbumName = "default-album-3",
                        CreateTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now),
                        AlbumType = "4"
                    };
                    var defaultAlbumName = Application.Current.FindResource("Album_" + album.AlbumId).ToString();
                    _deleteAlbum = AssignAlbumInfo(defaultAlbumName, album.AlbumId, 2, album.Lpath, null, "Svg_DefaultAlbum_" + album.AlbumId);
                    SQLiteDBHelper.Instance.FastExecuteItemAsync(@"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );", album, SaveManager.Instance.AlbumTrans);

                    var lastItemIndex = AlbumInfoList.IndexOf(_moreAlbum);
                    AlbumInfoList.Insert(lastItemIndex, _deleteAlbum);
                }
                var galleryAlbum =
                    AlbumInfoList.FirstOrDefault(t => albumId.Equals(t.AlbumId));
                switch (action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (model != null)
                        {
                            if (galleryAlbum == null)
                            {
                                // When sync adds a photo to an album that has no row, the album is
                                // brought back. Its Operation mark is adjusted from IsDelete (2
                                // gives "0"; 1 with no Operation gives "1"), and IsDelete is reset
                                // to 0.
                                if (AlbumOperateType.Sync.Equals(operateType) &&
                                    ListDBAlbums.ContainsKey(albumId))
                                {
                                    if (ListDBAlbums[albumId].IsDelete == 2)
                                    {
                                        ListDBAlbums[albumId].Operation = "0";
                                    }
                                    else if (ListDBAlbums[albumId].IsDelete == 1 &&
                                             string.IsNullOrEmpty(ListDBAlbums[albumId].Operation))
                                    {
                                        ListDBAlbums[albumId].Operation = "1";
                                    }
                                    ListDBAlbums[albumId].IsDelete = 0;
                                    var i = 1;
                                    // The lock is held for the rename loop and for building and
                                    // inserting the restored row.
                                    lock (_locker)
                                    {
                                        // A name that clashes with another row gets a counter.
                                        // Trip becomes Trip(1); if Trip(1) is also taken,
                                        // splitting at '(' gives two parts and the name becomes
                                        // Trip(2). A name containing more than one '(' gets the
                                        // counter appended instead.
                                        while (AlbumInfoList.Where(t =>
                                                ListDBAlbums[albumId].AlbumName.Equals(t.AlbumTitle) &&
                                                !albumId.Equals(t.AlbumId)).Count() > 0)
                                        {
                                            var temp = ListDBAlbums[albumId].AlbumName.Split('(');
                                            if (temp != null && temp.Length == 2)
                                            {
                                                ListDBAlbums[albumId].AlbumName = temp[0] + '(' + i + ')';
                                            }
                                            else
                                            {
                                                ListDBAlbums[albumId].AlbumName = ListDBAlbums[albumId].AlbumName + '(' + i + ')';
                                            }

                                            i++;
                                        }
                                        // Default lpaths and default ids go through
                                        // AssignDefaultSystemAlbum. Other albums become a user
                                        // row, placed by CreateTime on the dispatcher.
                                        if (GlobalConstDescription.DEFAULTSYSTEMALBUMLPATHS.Contains(ListDBAlbums[albumId].Lpath))
                                        {
                                            AssignDefaultSystemAlbum(albumId, ListDBAlbums[albumId].Lpath);
                                        }
                                        else if (GlobalConstDescription.DEFAULTSYSTEMALBUMIDS.Contains(albumId))
                                        {
                                            AssignDefaultSystemAlbum(albumId, albumId);
                                        }
                                        else
                                        {
                                            galleryAlbum = new GalleryAlbum {
                                                AlbumId = ListDBAlbums[albumId].AlbumId,
                                                AlbumTitle = ListDBAlbums[albumId].AlbumName,
                                                CreateTime = ListDBAlbums[albumId].CreateTime,
                                                IsSelectedItem = false,
                                                Lpath = ListDBAlbums[albumId].Lpath,
                                                ItemType = 1,
                                                ShowVisibility = Visibility.Visible,
                                                ShowEdit = Visibility.Collapsed,
                                                DefaultImageSvgSource = defalutImage
                                            };
                                            if (GlobalConstDescription.DICPHONEALBUMLPATHS.Contains(ListDBAlbums[albumId].Lpath))
                                            {
                                                galleryAlbum.AlbumTitle = Application.Current.FindResource("Album_" + ListDBAlbums[albumId].Lpath) as string;
                                            }

                                            if (!string.IsNullOrEmpty(ListDBAlbums[albumId].Lpath) && ListDBAlbums[albumId].Lpath.Equals("/MagazineUnlock"))
                                            {
                                                ListDBAlbums[albumId].AlbumName = "MagazineUnlock";
                                            }

                                            InsertCommonItemToAlbumInfoList(galleryAlbum);
                                        }
                                        // The record is saved with AlbumType "0" after it is
                                        // restored.
                                        ListDBAlbums[albumId].AlbumType = "0";
                                        SQLiteDBHelper.Instance.UpdateObject(ListDBAlbums[albumId],
                                            SaveManager.Instance.AlbumTrans);
                                    }
                                }
                            }

                            // The cover changes only when the new photo is newer than the current
                            // cover, or when there is no cover yet.
                            if (galleryAlbum != null)
                            {
                                if (galleryAlbum.CoverGalleryFile != null)
                                {
                                    if (galleryAlbum.CoverGalleryFile.CreateTime < model.CreateTime)
                                    {
                                        galleryAlbum.CoverGalleryFile = model;
                                        SetAlbumCoverImage(galleryAlbum);
                                    }
                                }
                                else
                                {
                                    galleryAlbum.CoverGalleryFile = model;
                                    SetAlbumCoverImage(galleryAlbum);
                                }
                            }
                            else if (ListDBAlbums.ContainsKey(albumId) && GlobalConstDescription.DEFAULTSYSTEMALBUMLPATHS.Contains(ListDBAlbums[albumId].Lpath))
                            {
                                // An unlisted album with a default lpath gets its row restored by
                                // AssignDefaultSystemAlbum.
                                AssignDefaultSystemAlbum(albumId, ListDBAlbums[albumId].Lpath);
                            }
                        }

                        break;

                    // Move and Remove set the supplied replacement cover, or clear the cover and
                    // image when no photo is given.
                    case NotifyCollectionChangedAction.Move:
                        if (galleryAlbum != null)
                        {
                            if (model != null)
                            {
                                galleryAlbum.CoverGalleryFile = model;
                                SetAlbumCoverImage(galleryAlbum);
                            }
                            else
                            {
                                galleryAlbum.CoverGalleryFile = null;
                                galleryAlbum.AlbumImageSource = null;
                            }
                        }

                        break;

                    case NotifyCollectionChangedAction.Remove:
                        if (galleryAlbum != null)
                        {
                            if (model != null)
                            {
                                galleryAlbum.CoverGalleryFile = model;
                                SetAlbumCoverImage(galleryAlbum);
                            }
                            else
                            {
                                galleryAlbum.CoverGalleryFile = null;
                                galleryAlbum.AlbumImageSource = null;
                            }
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "RefreshAlbumList",ex.Message}
                        });
            }
        }

        /// <summary>
        /// 删除项
        /// </summary>
        /// <param name="defaultSystemAlbumType">默认系统相册</param>
        private void RemoveSystemAlbumListItem(DefaultSystemAlbumType defaultSystemAlbumType)
        {
            try
            {
                // Removal is queued on the dispatcher. If the removed row was selected, Pictures
                // is selected first.
                DispatcherHelper.RunAsync(new Action(() =>
                {
                    //刷新相册列表
                    var galleryAlbum = AlbumInfoList.FirstOrDefault(t => t.DefaultSystemAlbumType == defaultSystemAlbumType);
                    if (galleryAlbum != null)
                    {
                        if (SelectedAlbum != null &&
                            SelectedAlbum.AlbumId.Equals(galleryAlbum.AlbumId))
                        {
                            ChangeSelectAlbum(DefaultSystemAlbumType.Pictures.ToString());
                        }

                        AlbumInfoList.Remove(galleryAlbum);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "RemoveSystemAlbumListItem",ex.Message}
                        });
            }
        }

        /// <summary>
        /// 判断是否有图片：如果没有图片按钮置灰
        /// </summary>
        /// <param name="hasPictures"></param>
        public void HasOrNoPicturesStatus(bool hasPictures)
        {
            OperateButtonIsEnabled = hasPictures;
        }

        /// <summary>
        /// 插入非默认相册到相册列表
        /// </summary>
        /// <param name="model">model</param>
        private void InsertCommonItemToAlbumInfoList(GalleryAlbum model)
        {
            // Places a user row among the rows after _moreAlbum, keeping CreateTime in descending
            // order. The work runs asynchronously on the dispatcher.
            DispatcherHelper.RunAsync(new Action(() =>
            {
                try
                {
                    model.AlbumTitle = VertifyAlbumNameIllegal(model.AlbumTitle);
                    if (GlobalConstDescription.DICPHONEALBUMLPATHSCANRENAME.Contains(model.Lpath))
                    {
                        model.AlbumTitle = Application.Current.FindResource("Album_" + model.Lpath) as string;
                    }

                    var lastCommonIndex = AlbumInfoList.IndexOf(_moreAlbum) + 1;
                    // If _moreAlbum is missing, IndexOf gives -1 and the computed index is 0,
                    // which stops the insert.
                    if (lastCommonIndex == 0)
                    {
                        return;
                    }

                    // If nothing follows _moreAlbum, the row is appended.
                    if (AlbumInfoList.Count == 0 || lastCommonIndex >= AlbumInfoList.Count)
                    {
                        AlbumInfoList.Add(model);
                        return;
                    }

                    // A row newer than or as new as the first user row goes to the front of the
                    // user section.
                    if (model.CreateTime >= AlbumInfoList[lastCommonIndex].CreateTime)
                    {
                        AlbumInfoList.Insert(lastCommonIndex, model);
                        return;
                    }

                    // A row older than or as old as the last row is appended.
                    if (model.CreateTime <= AlbumInfoList[AlbumInfoList.Count - 1].CreateTime)
                    {
                        AlbumInfoList.Add(model);
                        return;
                    }

                    // Otherwise the row goes between the first neighbours whose CreateTime values
                    // bracket its own. With rows 50, 40 and 30 and a new row at 35, the new row is
                    // inserted after 40.
                    for (var i = lastCommonIndex; i < AlbumInfoList.Count; i++)
                    {
                        if (AlbumInfoList[i].CreateTime >= model.CreateTime &&
                            AlbumInfoList[i + 1].CreateTime <= model.CreateTime)
                        {
                            AlbumInfoList.Insert(i + 1, model);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                    BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "InsertCommonItemToAlbumInfoList",ex.Message}
                        });
                }
                finally
                {
                    LogHelper.WriteTraceLog(ModuleType.GalleryApp, UpLogType.GalleryThumbnailDownload,
                        GetType().Name, "InsertCommonItemToAlbumInfoList", "Restore album and AlbumId:" + model.AlbumId);
                    BiLogManager.Instance.OperateLog(UpLogType.GalleryThumbnailDownload, new Dictionary<string, object> {
                            { "InsertCommonItemToAlbumInfoList","Restore album and AlbumId:" + model.AlbumId}
                        });
                }
            }));
        }

        /// <summary>
        /// 是否有隐藏相册
        /// </summary>
        /// <returns></returns>
        public bool HasDeleteAlbum()
        {
            try
            {
                // True when the default-album-3 row is listed. Errors count as false.
                return AlbumInfoList.Any(x => "default-album-3".Equals(x.AlbumId));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "HasDeleteAlbum", ex.Message}
                        });
                return false;
            }
        }

        /// <summary>
        /// GetAlbums
        /// </summary>
        /// <returns>Dictionary</returns>
        public Dictionary<string, Album> GetAlbums()
        {
            return ListDBAlbums;
        }

        /// <summary>
        /// SetAlbum
        /// </summary>
        /// <param name="oldAlbumId">oldAlbumId</param>
        /// <param name="newAlbum">newAlbum</param>
        public void SetAlbum(string oldAlbumId, Album newAlbum)
        {
            // Replaces the record under the old id only. The new album's own id is not added as a
            // key.
            if (ListDBAlbums.ContainsKey(oldAlbumId))
            {
                ListDBAlbums[oldAlbumId] = newAlbum;
            }
        }

        /// <summary>
        /// AddSrcAlbum
        /// </summary>
        /// <param name="album">album</param>
        public bool AddSrcAlbum(Album album)
        {
            // Returns false and keeps the existing record when the id is already known.
            if (!ListDBAlbums.ContainsKey(album.AlbumId))
            {
                ListDBAlbums.Add(album.AlbumId, album);
                return true;
            }

            return false;
        }

        /// <summary>
        /// GetAlbumName
        /// </summary>
        /// <param name="albumid">albumid</param>
        /// <returns>string</returns>
        public string GetAlbumName(string albumid)
        {
            // Returns null for unknown ids.
            string aName = null;

            if (ListDBAlbums.ContainsKey(albumid))
            {
                aName = ListDBAlbums[albumid].AlbumName;
            }

            return aName;
        }

        /// <summary>
        /// RefreshDefaultVisibilitySystemAlbumList
        /// </summary>
        /// <param name="albumId">albumId</param>
        public void RefreshDefaultVisibilitySystemAlbumList(string albumId)
        {
            try
            {
                // For a known default album mapped by lpath, this hides the row of its type when
                // no non-recycled photos remain in it, and otherwise makes sure the row is listed.
                if (string.IsNullOrEmpty(albumId) || !ListDBAlbums.ContainsKey(albumId))
                {
                    return;
                }

                if (DefaultAlbums.Count(t => albumId.Equals(t.AlbumId)) > 0 && ListDBAlbums[albumId].Lpath != null &&
                    GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH.Keys.Contains(ListDBAlbums[albumId].Lpath))
                {
                    if (GalleryUserControlViewModel.originalSource.Count(t => albumId.Equals(t.AlbumId) && !t.IsRecycle) == 0)
                    {
                        var defaultSystemAlbumType =
                            GlobalConstDescription.DICDEFAYLTSYSTEMALBUMSIGH[ListDBAlbums[albumId].Lpath];
                        RemoveSystemAlbumListItem(defaultSystemAlbumType);
                    }
                    else
                    {
                        AssignDefaultSystemAlbum(albumId, ListDBAlbums[albumId].Lpath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "RefreshDefaultVisibilitySystemAlbumList", ex.Message}
                        });
            }
        }

        /// <summary>
        /// InsertDefaultItemToAlbumInfoList
        /// </summary>
        /// <param name="model">model</param>
        /// <param name="index">index</param>
        private void InsertDefaultItemToAlbumInfoList(GalleryAlbum model, int index)
        {
            try
            {
                DispatcherHelper.RunAsync(new Action(() =>
                {
                    // Models that are already listed, and indexes that are not positive, are
                    // skipped.
                    if (AlbumInfoList.Contains(model))
                    {
                        return;
                    }
                    if (index > 0)
                    {
                        AlbumInfoList.Insert(index, model);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.GalleryAlbums, new Dictionary<string, object> {
                            { "InsertDefaultItemToAlbumInfoList", ex.Message}
                        });
            }
        }

        /// <summary>
        /// Lists the box focus.
        /// </summary>
        public void ListBoxFocus()
        {
            // Requests focus for the album list when an album is selected, then for the photo list
            // when photos are selected. Both requests are raised synchronously, in that order.
            DispatcherHelper.RunSync(new Action(() =>
            {
                if (SelectedAlbum != null)
                {
                    ListBoxFocusAction?.Invoke("gallery");
                }
                if (_galleryUserControlViewModel.SelectDisplayAlbumItemModelList != null && _galleryUserControlViewModel.SelectDisplayAlbumItemModelList.Count > 0)
                {
                    ListBoxFocusAction?.Invoke("picture");
                }
            }));
        }
        /// <summary>
        /// Operates the album change log.
        /// </summary>
        /// <param name="operateType">Type of the operate.</param>
        /// <param name="stopwatch">The stopwatch.</param>
        /// <param name="oprTypeDelayedFlag">The delayed flag.</param>
        public void OperateAlbumChangeLog(OperateType operateType, Stopwatch stopwatch, OprTypeDelayedFlag oprTypeDelayedFlag = default(OprTypeDelayedFlag))
        {
            // Chooses the page type from the selected album. Pictures and RecentlyUpload have
            // their own types; any other album is logged by whether it carries a default system
            // type, with its id in the extend text.
            if (SelectedAlbum == null)
            {
                return;
            }

            OperateSwitchPageEventType? switchType;
            string source = null;

            switchType = default(OperateSwitchPageEventType?);
            if (DefaultSystemAlbumType.Pictures.ToString().Equals(SelectedAlbum.AlbumId))
            {
                switchType = OperateSwitchPageEventType.BasicAllPictures;
            }
            else if (DefaultSystemAlbumType.RecentlyUpload.ToString().Equals(SelectedAlbum.AlbumId))
            {
                switchType = OperateSwitchPageEventType.BasicRecentlyUpload;
            }
            else
            {
                switchType = SelectedAlbum.DefaultSystemAlbumType == default(DefaultSystemAlbumType) ? OperateSwitchPageEventType.BasicHideAlbum : OperateSwitchPageEventType.BasicHidePicture;
                source = $"{{\"id\",{SelectedAlbum.AlbumId}}}";
            }

            var stopwatchSwitchPagEventType = stopwatch;
            long delayedTime = 0;
            // A supplied stopwatch is stopped here and its elapsed milliseconds are logged as the
            // time used. A null stopwatch logs 0.
            if (null != stopwatchSwitchPagEventType)
            {
                stopwatchSwitchPagEventType.Stop();
                delayedTime = stopwatchSwitchPagEventType.ElapsedMilliseconds;
            }
            OperationLogManger.Instance.OperateSwitchPageLog(switchType.Value, operateType, extend: source, usetime: delayedTime, delayedFlag: oprTypeDelayedFlag);
        }

        /// <summary>
        /// Operates the scroll page log.
        /// </summary>
        /// <param name="direct">The direct.</param>
        /// <param name="num">The number.</param>
        public void OperateScrollPageLog(string direct, int num)
        {
            // Logs a scroll with its direction, the scroll height and offset, the selected album
            // and the photo total. SelectedAlbum must be set.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BasicSlide, OperateType.ScrollBar, 1,
                OperationLogManger.GetExtend(new KeyValuePair<string, object>("direct", direct),
                    new KeyValuePair<string, object>("height", ShareData.ScrollViewerExtendHeight),
                    new KeyValuePair<string, object>("pos", ShareData.ScrollViewerOffset),
                    new KeyValuePair<string, object>("id", SelectedAlbum.AlbumId),
                    new KeyValuePair<string, object>("num", num),
                    new KeyValuePair<string, object>("total", AppManager.Instance.Gallery.GetOriginalSource().Count)));
        }
        /// <summary>
        /// Changes the lang.
        /// </summary>
        public void ChangeLang()
        {
            try
            {
                // Retitles rows from the current resources on the dispatcher. User titles are
                // kept, except for phone lpaths and the fixed unlock lpath.
                DispatcherHelper.RunSync(new Action(() =>
                {
                    if (AlbumInfoList != null)
                    {
                        var tempCoountSystem = 0;
                        // Header rows have empty AlbumIds. With two of them, the first in list
                        // order is the system header and gets that title, and the other gets the
                        // more-albums title. A single header is the more-albums header.
                        var tempCount = AlbumInfoList.Where(x => x.AlbumId.Equals(String.Empty)).Count();
                        foreach (var item in AlbumInfoList)
                        {
                            if (item.ItemType == 2)
                            {
                                if (GlobalConstDescription.DEFAULTSYSTEMALBUMIDS.Contains(item.AlbumId))
                                {
                                    if (DefaultSystemAlbumType.Image.ToString().Equals(item.AlbumId))
                                    {
                                        item.AlbumTitle = Application.Current.FindResource("default-album-all-photos").ToString();
                                    }
                                    else if (DefaultSystemAlbumType.Video.ToString().Equals(item.AlbumId))
                                    {
                                        item.AlbumTitle = Application.Current.FindResource("default-album-virtual-video").ToString();
                                    }
                                    else if (DefaultSystemAlbumType.Favorite.ToString().Equals(item.AlbumId))
                                    {
                                        item.AlbumTitle = Application.Current.FindResource("default-album-favorite").ToString();
                                    }
                                    else
                                    {
                                        item.AlbumTitle = Application.Current.FindResource("Album_" + item.AlbumId).ToString();
                                    }
                                }
                                if (GlobalConstDescription.DEFAULTSYSTEMALBUMIDS.Contains(item.Lpath))
                                {
                                    item.AlbumTitle = Application.Current.FindResource("Album_" + item.Lpath).ToString();
                                }
                            }
                            else
                            {
                                if (GlobalConstDescription.DICPHONEALBUMLPATHSCANRENAME.Contains(item.Lpath))
                                {
                                    item.AlbumTitle = Application.Current.FindResource("Album_" + item.Lpath) as string;
                                }
                                if ("/Galvorio/MagazineUnlock".Equals(item.Lpath))
                                {
                                    item.AlbumTitle = Application.Current.FindResource("Album_" + item.Lpath) as string;
                                }
                            }

                            if (item.AlbumId == String.Empty)
                            {
                                if (tempCount > 1)
                                {
                                    if (tempCoountSystem == 0)
                                    {
                                        item.AlbumTitle = Application.Current.FindResource("GalleryWindowLeft_SysAlbum") as string;
                                        tempCoountSystem++;
                                    }
                                    else
                                    {
                                        item.AlbumTitle = Application.Current.FindResource("GalleryWindowLeft_MoreAlbum") as string;
                                    }
                                }
                                else
                                {
                                    item.AlbumTitle = Application.Current.FindResource("GalleryWindowLeft_MoreAlbum") as string;
                                }
                            }
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }
        #endregion 方法
    }
}
