/*
 * Extends the login-page state with what the space management view lists: a collection of space
 * items, a collection of backups, one detail panel object and a no-data flag. Both collections are
 * null until assigned. Replacing either one notifies through SetProperty, while changes inside
 * them surface through ObservableCollection events.
 */
using SyreBex.Common.Enum;
using System.Collections.ObjectModel;
using System.Windows;

namespace SyreBex.Model
{
    /// <summary>
    /// 云空间管理
    /// </summary>
    public class CloudSpaceManagementModel : BaseLoginModel
    {
        private ObservableCollection<CloudSpaceItem> _itemSource;

        private ObservableCollection<BackUpModel> _backUpItemSource;

        /// <summary>
        /// DetailShow starts with an empty detail object so that bindings to its members find an
        /// instance. Refreshing the panel means assigning a new object, since the detail class
        /// itself does not notify.
        /// </summary>
        private CloudSpaceDetailShow _detailShow = new CloudSpaceDetailShow();

        /// <summary>
        /// HasNoDataShow has no initializer and starts Visible.
        /// </summary>
        private Visibility _hasNoDataShow;

        public ObservableCollection<CloudSpaceItem> ItemSource
        {
            get { return _itemSource; }
            set { SetProperty(ref _itemSource, value); }
        }

        public ObservableCollection<BackUpModel> BackUpItemSource
        {
            get { return _backUpItemSource; }
            set { SetProperty(ref _backUpItemSource, value); }
        }

        public CloudSpaceDetailShow DetailShow
        {
            get { return _detailShow; }
            set { SetProperty(ref _detailShow, value); }
        }

        public Visibility HasNoDataShow
        {
            get { return _hasNoDataShow; }
            set { SetProperty(ref _hasNoDataShow, value); }
        }
    }

    /// <summary>
    /// Name and Icon are both CloudSpaceType and are set independently, and Number is a string
    /// while Bookmark and Collection are ints.
    /// </summary>
    public class CloudSpaceItem
    {
        /// <summary>
        /// 主体功能
        /// </summary>
        public CloudSpaceType Name { get; set; }

        /// <summary>
        /// 大小
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 文件数
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 显示的Icon
        /// </summary>
        public CloudSpaceType Icon { get; set; }

        /// <summary>
        /// 回收站文件大小
        /// </summary>
        public long RecySize { get; set; }

        /// <summary>
        /// 书签数
        /// </summary>
        public int Bookmark { get; set; }

        /// <summary>
        /// 收藏夹数
        /// </summary>
        public int Collection { get; set; }
    }
}
