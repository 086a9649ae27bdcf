/*
 * Holds one album for the gallery views: its id and title, a cover image or fallback geometry, its
 * creation time, the cover file, its operation and system-album kinds, and several visibility,
 * selection, drag and permission flags, each stored through the base class's SetProperty. Title
 * validation goes through IDataErrorInfo: a binding that asks the indexer about AlbumTitle gets a
 * message when the title holds a disallowed character. That same read updates IsValidated as a
 * side effect. Assigning ShowEdit also sets ShowVisibility to the opposite value. Error always
 * returns an empty string, so only per-property errors are reported.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Model.SqlTable.Gallery;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Gallery.Model
{
    public class GalleryAlbum : BindableBase, IDataErrorInfo
    {
        private string _albumId = "";
        public string AlbumId
        {
            get => _albumId;
            set => SetProperty(ref _albumId, value);
        }
        private string _localimgcachepath;
        public string LocalImgCachePath
        {
            get => _localimgcachepath;
            set => SetProperty(ref _localimgcachepath, value);
        }

        private ImageSource _albumImageSource;
        public ImageSource AlbumImageSource
        {
            get => _albumImageSource;
            set => SetProperty(ref _albumImageSource, value);
        }

        private Geometry _defaultImageSvgSource;
        public Geometry DefaultImageSvgSource
        {
            get => _defaultImageSvgSource;
            set => SetProperty(ref _defaultImageSvgSource, value);
        }

        private string _albumTitle;
        public string AlbumTitle
        {
            get => _albumTitle;
            set => SetProperty(ref _albumTitle, value);
        }

        /// <summary>
        /// Starts true and is rewritten only by the AlbumTitle check in the indexer, so it reflects
        /// the most recent validation read rather than the current title.
        /// </summary>
        private bool _isValidated = true;
        public bool IsValidated
        {
            get => _isValidated;
            set => SetProperty(ref _isValidated, value);
        }

        /// <summary>
        /// 验证相册名称是否含有特殊字符
        /// </summary>
        public string this[string columnName]
        {
            get
            {

                // Only AlbumTitle is checked; any other column name returns null, which
                // IDataErrorInfo consumers read as no error.
                if (columnName == "AlbumTitle")
                {
                    string album_isvalidated = "";
                    // Reset before checking so that a title fixed since the last read clears the
                    // earlier failure.
                    IsValidated = true;
                    // A null or empty title passes; it returns before the character scan and
                    // leaves IsValidated true.
                    if (string.IsNullOrEmpty(AlbumTitle))
                    {
                        return null; //返回null,则表示没有失败
                    }
                    // The disallowed characters are separated by spaces, and the space itself is
                    // skipped in the loop, so titles may contain spaces.
                    string invalidated_char = " \" . \\ / : * ? < > | [ ] { }";
                    for (int i = 0; i < invalidated_char.Length; i++)
                    {
                        char c = invalidated_char[i];
                        // For example, "My/Photos" stops at '/', while "My Photos" matches only
                        // the skipped space and passes.
                        if (AlbumTitle.Contains(c) && c != ' ')
                        {
                            // The message is the AddAlbum_Notice resource followed by the full
                            // character list, the same whichever character matched; FindResource
                            // throws if the key is absent.
                            album_isvalidated = (Application.Current.FindResource("AddAlbum_Notice") as string) + " \" . \\ / : * ? < > | [ ] { }";
                            // IsValidated is reset to true at the start of each check and only set
                            // to false here.
                            IsValidated = false;
                            break;
                        }

                    }
                    // An empty string here also means no error to IDataErrorInfo consumers.
                    return album_isvalidated;
                }
                else
                {
                    return null;
                }
            }

        }


        /// <summary>
        /// Error is fixed to an empty string, so no object-level error is ever reported.
        /// </summary>
        [Description("Test-Property")]
        public string Error => string.Empty;

        private string _oldAlbumTitle;
        public string OldAlbumTitle
        {
            get => _oldAlbumTitle;
            set => SetProperty(ref _oldAlbumTitle, value);
        }

        private string _lpath;
        public string Lpath
        {
            get => _lpath;
            set => SetProperty(ref _lpath, value);
        }

        private long _createTime;
        public long CreateTime
        {
            get => _createTime;
            set => SetProperty(ref _createTime, value);
        }

        private Visibility _showEdit = Visibility.Collapsed;
        public Visibility ShowEdit
        {
            get => _showEdit;
            set
            {
                // After the value is stored, ShowVisibility is set to its opposite: Visible gives
                // Collapsed, and Collapsed or Hidden gives Visible.
                SetProperty(ref _showEdit, value);
                if (value == Visibility.Visible)
                {
                    ShowVisibility = Visibility.Collapsed;
                }
                else
                {
                    ShowVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Starts Collapsed like ShowEdit; the two are kept opposite only after ShowEdit is first
        /// assigned.
        /// </summary>
        private Visibility _showVisibility = Visibility.Collapsed;
        public Visibility ShowVisibility
        {
            get => _showVisibility;
            set => SetProperty(ref _showVisibility, value);
        }


        private Visibility _showRightImg = Visibility.Collapsed;
        public Visibility ShowRightImg
        {
            get => _showRightImg;
            set => SetProperty(ref _showRightImg, value);
        }

        private Visibility _showAlbumTypeHeader = Visibility.Collapsed;
        public Visibility ShowAlbumTypeHeader
        {
            get => _showAlbumTypeHeader;
            set => SetProperty(ref _showAlbumTypeHeader, value);
        }

        private double _itemHeight = 40;

        public double ItemHeight
        {
            get => _itemHeight;
            set => SetProperty(ref _itemHeight, value);
        }


        private int _itemType = 0;
        public int ItemType
        {
            get => _itemType;
            set => SetProperty(ref _itemType, value);
        }

        private bool _isSelectedItem;
        public bool IsSelectedItem
        {
            get => _isSelectedItem;
            set => SetProperty(ref _isSelectedItem, value);
        }

        private bool _isDragMoveActiveSelect;
        public bool IsDragMoveActiveSelect
        {
            get => _isDragMoveActiveSelect;
            set => SetProperty(ref _isDragMoveActiveSelect, value);
        }

        /// <summary>
        /// Moving is allowed by default, and IsCanEdit and LstBoxAllowDrop below also start true,
        /// so an album must be opted out of each.
        /// </summary>
        private bool _isCanMove = true;
        public bool IsCanMove
        {
            get => _isCanMove;
            set => SetProperty(ref _isCanMove, value);
        }
        private GalleryFile _coverGalleryFile;
        public GalleryFile CoverGalleryFile
        {
            get => _coverGalleryFile;
            set => SetProperty(ref _coverGalleryFile, value);
        }

        private AlbumOperateType _albumOperateType;
        public AlbumOperateType AlbumOperateType
        {
            get => _albumOperateType;
            set => SetProperty(ref _albumOperateType, value);
        }

        private DefaultSystemAlbumType _defaultSystemAlbumType;

        public DefaultSystemAlbumType DefaultSystemAlbumType
        {
            get => _defaultSystemAlbumType;
            set => SetProperty(ref _defaultSystemAlbumType, value);
        }

        private bool _isCanEdit= true;

        /// <summary>
        /// 是否可以对相册进行编辑（重命名，删除）
        /// </summary>
        public bool IsCanEdit
        {
            get => _isCanEdit;
            set => SetProperty(ref _isCanEdit, value);
        }

        private bool _lstBoxAllowDrop= true;

        /// <summary>
        /// 控件的AllowDrop属性
        /// </summary>
        public bool LstBoxAllowDrop
        {
            get => _lstBoxAllowDrop;
            set => SetProperty(ref _lstBoxAllowDrop, value);
        }
    }
}
