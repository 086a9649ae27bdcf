/*
 * Holds the state of the single-item preview: the shown GalleryFile, its path status, its date
 * line and a prompt flag, all raising change notifications for binding. Requests that arrive
 * through the IAlbumDetailDisplay methods (zoom, left and right steps, hiding the prompt) are not
 * acted on here. Instead they are raised as events for the page that owns the viewer. The two
 * commands work on whatever SelectedAlbumItem is when they run: one toggles the favourite mark
 * through the gallery service, and the other hands a continuous-shooting parent to whoever shows
 * the group.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils.Helpers;
using System;

namespace SyreBex.Gallery.ViewModel
{
    /// <summary>
    /// Backs the preview page: the shown item, its date line and favourite mark; zoom and left/right
    /// steps asked from elsewhere (IAlbumDetailDisplay) are passed on to the page.
    /// </summary>
    public class AlbumDetailDisplayViewModel : BindableBase, IAlbumDetailDisplay
    {
        /// <summary>
        /// 打开预览时所在的相册
        /// </summary>
        private readonly string _albumId;

        private CurrentGalleryStatus _detailCurrentGalleryStatus;

        /// <summary>
        /// 预览所在的路径
        /// </summary>
        public CurrentGalleryStatus DetailCurrentGalleryStatus
        {
            get { return _detailCurrentGalleryStatus; }
            set { SetProperty(ref _detailCurrentGalleryStatus, value); }
        }

        private GalleryFile _selectedAlbumItem;

        /// <summary>
        /// 当前预览的文件
        /// </summary>
        public GalleryFile SelectedAlbumItem
        {
            get { return _selectedAlbumItem; }
            set { SetProperty(ref _selectedAlbumItem, value); }
        }

        private string _dateText;

        /// <summary>
        /// 拍摄时间文字
        /// </summary>
        public string DateText
        {
            get { return _dateText; }
            set { SetProperty(ref _dateText, value); }
        }

        private bool _isOpenPopup;

        /// <summary>
        /// 提示弹窗是否打开
        /// </summary>
        public bool IsOpenPopup
        {
            get { return _isOpenPopup; }
            set { SetProperty(ref _isOpenPopup, value); }
        }

        /// <summary>
        /// 命令 收藏/取消收藏
        /// </summary>
        public RelayCommand SetFavoriteCommand { get; set; }

        /// <summary>
        /// 命令 查看连拍
        /// </summary>
        public RelayCommand ShowContinuousCommand { get; set; }

        public event Action<GalleryFile> ShowContinuousData;

        public event Action<double> ChangeScale;

        public event Action CallLeftMove;

        public event Action CallRightMove;

        /// <summary>
        /// 文件离开当前预览列表 (文件, 是否全部移除)
        /// </summary>
        public event Action<GalleryFile, bool> RemoveDetailItem;

        public AlbumDetailDisplayViewModel(string albumId)
        {
            // _albumId is only compared with the Favorite system album name, to decide whether an
            // item that loses its favourite mark must leave the preview.
            _albumId = albumId;
            SetFavoriteCommand = new RelayCommand(SetFavorite);
            ShowContinuousCommand = new RelayCommand(() =>
            {
                // Only an item whose ContinuousType is Parent opens the group view; with nothing
                // selected, or any other ContinuousType, the command does nothing.
                if (SelectedAlbumItem != null && ContinuousShootingType.Parent.Equals(SelectedAlbumItem.ContinuousType))
                {
                    ShowContinuousData?.Invoke(SelectedAlbumItem);
                }
            });
        }

        /// <summary>
        /// 刷新拍摄时间文字, suffix 如连拍中的 "  (2/5)"
        /// </summary>
        public void GetDateText(string suffix)
        {
            // With nothing selected the line is cleared rather than left showing the previous
            // item's time.
            if (SelectedAlbumItem == null)
            {
                DateText = string.Empty;
                return;
            }
            // CreateTime goes through its string form into TimeHelper, comes back as a DateTime
            // and is shown as year/month/day hour:minute, with the suffix appended unchanged.
            DateText = TimeHelper.ConvertStringToDateTime(SelectedAlbumItem.CreateTime.ToString()).ToString("yyyy/MM/dd HH:mm") + suffix;
        }

        public void HidePrompt()
        {
            IsOpenPopup = false;
        }

        public void ScaleImage(double scalePercent)
        {
            // The percentage is forwarded unchanged; nothing happens when no page has subscribed.
            ChangeScale?.Invoke(scalePercent);
        }

        public void LeftMove()
        {
            CallLeftMove?.Invoke();
        }

        public void RightMove()
        {
            CallRightMove?.Invoke();
        }

        /// <summary>
        /// 收藏/取消收藏当前文件; 在收藏相册中取消收藏的文件离开预览
        /// </summary>
        private void SetFavorite()
        {
            GalleryFile item = SelectedAlbumItem;
            // Recycled items cannot be marked, and a null item means nothing is shown.
            if (item == null || item.IsRecycle)
            {
                return;
            }
            // The new state is the opposite of the item's current IsFavorite, read before the
            // service call.
            bool favorite = !item.IsFavorite;
            AppManager.Instance.Gallery.SetFavorite(item.UniqueId, favorite);
            // Unfavouriting while browsing the Favorite album means the item no longer belongs
            // there, so it is dropped from the preview list; false signals that only this one item
            // goes.
            if (!favorite && DefaultSystemAlbumType.Favorite.ToString().Equals(_albumId))
            {
                RemoveDetailItem?.Invoke(item, false);
            }
        }
    }
}
