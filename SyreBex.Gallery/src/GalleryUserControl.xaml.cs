/*
 * Code-behind for the gallery view. It shows gallery files in a list box with click, Shift-arrow,
 * drag-and-drop and right-click selection, drives a vertical time slider whose floating date label
 * follows the mouse and jumps the list, and hosts the picture and burst previews inside
 * albumDetail. The constructor subscribes handlers to the view model's actions, so the view model
 * can ask for dialogs and control changes without touching the controls itself. Drag state is set
 * on mouse down, read on mouse move and cleared on mouse up. Two shared one-second timers fade the
 * date label out and refresh its text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using SyreBex.Common;
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Interface;
using SyreBex.Gallery.ViewModel;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using SyreBex.Service.OperationLog;
using SyreBex.Gallery.Common;
using SyreBex.Common.Enum;
using SyreBex.Gallery.Model;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace SyreBex.Gallery
{
    public partial class GalleryUserControl : UserControl, IPopupOperate
    {
        /// <summary>
        /// Created in the constructor, used as DataContext and published on
        /// AppManager.Instance.Gallery, so it is the one view model instance behind every binding
        /// and handler here.
        /// </summary>
        public GalleryUserControlViewModel viewModel;

        /// <summary>
        /// Holds the normal picture preview. LoadContinuousShooting sets it to null while a burst
        /// preview is shown, and KeyDownHandle uses that null to tell the two preview kinds apart.
        /// </summary>
        private AlbumDetailDisplay _detailDisplay;

        private Window _popup;
        /// <summary>
        /// Adorner layer of gdContent used for the drag image. listB_MouseMove resets it to null on
        /// each move, so listB_QueryContinueDrag only updates it while a drag it started is
        /// running.
        /// </summary>
        private AdornerLayer _AdornerLayer;
        /// <summary>
        /// Set true when the press lands on an Image item and cleared on left mouse up.
        /// listB_MouseMove starts no drag unless it is true.
        /// </summary>
        private bool bIsDraging = false;
        /// <summary>
        /// Rebuilt on every mouse move from the selected items plus the pressed item, then handed
        /// to viewModel.DragAlbumItemModelList.
        /// </summary>
        private List<GalleryFile> _dragAlbumItemModels;
        /// <summary>
        /// Press point relative to listB. A move event reported at exactly this point does not
        /// start a drag.
        /// </summary>
        private Point lastLeftButtonDownPosition;
        /// <summary>
        /// Item under the last mouse press, or null. listB_SelectionChanged reads it to clear a
        /// Picture-type selection made while dragging.
        /// </summary>
        private GalleryFile dragSelectAlbumItem = null;
        /// <summary>
        /// Set when a press lands on something that is not an Image item. It stops
        /// listB_PreviewMouseUp from changing the selection, and is cleared on left mouse up and in
        /// Grid_MouseLeftButtonDown.
        /// </summary>
        private bool isEmptyDrag = false;
        /// <summary>
        /// Slider value derived from the last mouse Y in Slider_MouseMove. A click on the slider
        /// jumps to this value rather than to the slider's own Value.
        /// </summary>
        private double currentSliderValue = 0;
        /// <summary>
        /// Mouse Y in timeSlider coordinates, stored so MarkRefresh can recompute the date label on
        /// each tick without a mouse event.
        /// </summary>
        private double currentMousePosition = 0;
        /// <summary>
        /// Sets the drag cursor: an arrow while Copy is allowed and a no-entry cursor otherwise.
        /// Handled is set to true so WPF does not replace it with its default drag cursors.
        /// listB_MouseMove only offers Copy, so the no-entry cursor appears only where the drop
        /// target refuses the drop.
        /// </summary>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);
            if (e.Effects.HasFlag(DragDropEffects.Copy))
            {
                Mouse.SetCursor(Cursors.Arrow);
            }
            else
            {
                Mouse.SetCursor(Cursors.No);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Raised on every DragOver of the list with no arguments, so subscribers re-apply the
        /// album list highlight each time.
        /// </summary>
        public event Action InitAlbumListHighlightBack;

        /// <summary>
        /// Re-entrancy guard for listB_SelectionChanged. It is false only while SelectChanged runs
        /// for a Shift+arrow change, so a nested SelectionChanged event raised during that call
        /// does not call SelectChanged again.
        /// </summary>
        private bool selectedDone = true;
        /// <summary>
        /// Both timers are static and shared by every instance, and each constructor call adds one
        /// more Tick handler. markHiddenTimer is used as a one-shot: HiddenMark stops it, so the
        /// label fades one second after the last wheel action. markRefreshTimer restarts on each
        /// slider move and keeps ticking every second until the mouse leaves the thumb.
        /// </summary>
        private static DispatcherTimer markHiddenTimer = new DispatcherTimer();
        private static DispatcherTimer markRefreshTimer = new DispatcherTimer();
    
        /// <summary>
        /// InitializeComponent must run first so the named elements exist before handlers are
        /// attached to them. The view-model actions are wired before DataContext is set.
        /// </summary>
        public GalleryUserControl()
        {
            InitializeComponent();
            viewModel = new GalleryUserControlViewModel();
            AppManager.Instance.Gallery = viewModel;
            viewModel.ShowDatePickerAction += ViewModel_ShowDatePickerAction;
            viewModel.CloseAlbumDetail += ViewModel_CloseAlbumDetail;
            viewModel.DeleteGalleryTwiceCommiteWindow += DeleteGalleryTwiceCommiteWindow;
            viewModel.CancelAllListBoxItem += CancelAllListBoxItem;
            viewModel.CreateErrorAction += ViewModel_CreateErrorAction;
            viewModel.ShowCacheWarnning += ViewModel_ShowCacheWarnning;
            viewModel.MouseWheelAction += MouseWheelAction;
            viewModel.ShowSameNameDailog += ShowSameNameDailog;
            viewModel.ItemSelectedAction += ItemSelectedAction;
            viewModel.TimeLineVisbleChange += TimeLineVisbleChange;
            viewModel.PostionPerChange += PostionPerChange;
            markHiddenTimer.Tick += HiddenMark;
            markHiddenTimer.Interval = TimeSpan.FromSeconds(1);
            markRefreshTimer.Tick += MarkRefresh;
            markRefreshTimer.Interval = TimeSpan.FromSeconds(1);
            this.DataContext = viewModel;
            // The "ScrollViewMoveCommand" message passes a bool to ScrollViewMove, which
            // recomputes the title bar layout and the scroll indicator values.
            Messenger.Instance().Register<bool>("ScrollViewMoveCommand", ScrollViewMove);
            // The last argument (handledEventsToo) is true, so these handlers still run when the
            // slider, the timeline strips or the canvas have already marked the event handled.
            timeSlider.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(Slider_MouseLeftButtonDown), true);
            timeSlider.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_MouseLeftButtonUp), true);
            timelineTop.AddHandler(MouseEnterEvent, new MouseEventHandler(TimelineTopMouseEnter), true);
            timelineBottom.AddHandler(MouseEnterEvent, new MouseEventHandler(TimelineBottomMouseEnter), true);
            canvas.AddHandler(PreviewMouseMoveEvent, new MouseEventHandler(Slider_MouseMove), true);
        }

        #region 下拉进度条
 
        /// <summary>
        /// The thumb belongs to the slider template, so it can only be found by name after loading,
        /// not in the constructor. Entering the thumb shows the date label and leaving it hides the
        /// label. If the thumb is not found, the thumb handlers are never attached.
        /// </summary>
        private void GalleryUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Thumb thumb = TreeHelper.FindChild<Thumb>(timeSlider, "thumbButton");
            if (thumb != null)
            {
                thumb.AddHandler(MouseEnterEvent, new MouseEventHandler(Grid_MouseEnter),true);
                thumb.AddHandler(MouseLeaveEvent, new MouseEventHandler(Grid_MouseLeave), true);
            }
        }

        /// <summary>
        /// Dragging onto the top strip with the left button held jumps the view to the top.
        /// TimelineBottomMouseEnter does the same for the bottom.
        /// </summary>
        private void TimelineTopMouseEnter(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                viewModel.BringViewToTopCommand.Execute(null);
            }
        }

        private void TimelineBottomMouseEnter(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                viewModel.BringViewToBottomCommand.Execute(null);
            }
        }

        /// <summary>
        /// Shows the timeline again after a press or drag on the slider has collapsed it.
        /// </summary>
        private void Slider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            viewModel.TimeLineVisibility = Visibility.Visible;

        }

        /// <summary>
        /// When hiding in date-group mode, Hidden keeps the layout space. In other modes Collapsed
        /// removes it.
        /// </summary>
        private void TimeLineVisbleChange(bool isShow)
        {
            if (isShow)
            {
                gridFather.Visibility = Visibility.Visible;
            }
            else
            {
                if (viewModel.IsDateGroupType)
                {
                    gridFather.Visibility = Visibility.Hidden;
                }
                else
                {
                    gridFather.Visibility = Visibility.Collapsed;
                }
            }
        }
        //下拉进度条定位选中图片所在位置
        private void ItemSelectedAction(int index)
        {
            // The view model passes an index into listB. A value of -1 clears the selection.
            listB.SelectedIndex = index;
        }

        //显示同名覆盖的对话框
        private void ShowSameNameDailog(string filename)
        {
            // RunSync blocks until the user closes the dialog, so doSameOperate and isSkip are
            // both set by the time this method returns. The file name is inserted into the
            // resource text through string.Format.
            DispatcherHelper.RunSync(() =>
            {
                string textFormat = FindResource("Gallery_MoveSameNameText") as string;
                string title = FindResource("Gallery_MoveSameNameTitle") as string;
                string checkMessage = FindResource("Gallery_MoveSameNameDefault") as string;
                string okBtnText = FindResource("Gallery_MoveSameNameOk") as string;
                string cancelBtnText = FindResource("Gallery_MoveSameNameCancel") as string;
                MessageBoxWindow customshow = new MessageBoxWindow();
                MessageBoxResult result = customshow.Show(this, string.Format(textFormat, filename), title, MessageBoxImage.Question, MessageBoxButton.OKCancel, okBtnText, cancelBtnText, Visibility.Visible, Visibility.Collapsed, false, MessageBoxStyle.OkCancel, false, true, checkMessage);
                //将“是否对剩余n张图片进行相同操作”的checkbox的值赋值给viewModel的实例

                viewModel.doSameOperate = customshow.GetNormalCheckBoxValue();
                // Only OK sets isSkip to false. Cancel or any other result sets it to true.
                if (result.Equals(MessageBoxResult.OK))
                {
                    viewModel.isSkip = false;
                }
                else
                {
                    viewModel.isSkip = true;
                }
            });
        }

        /// <summary>
        /// Places the title bar and computes the scroll indicator values. When scrolling is
        /// disabled, the title grid is collapsed and the right margin is removed. A false argument
        /// resets the indicator to offset 32 and dif 0. Trace with extent 36000, scrollable 35400
        /// and offset 360: sHeight is 600, iMax is 600*576/36000 = 9.6 and iValue is 360*576/36000
        /// = 5.76. iValue is below 32 and iMax+iValue is 15.36, below 32. iMax is between 0 and 28,
        /// so dif = 32-(5.76+28) = -1.76.
        /// </summary>
        private void ScrollViewMove(bool obj)
        {
            if (ShareData.ScrollViewerVerticalScrollBarVisibility == ScrollBarVisibility.Disabled)
            {
                titleGrid.Visibility = Visibility.Collapsed;
                titleGridBar.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                titleGrid.Visibility = Visibility.Visible;
                titleGridBar.Margin = new Thickness(0, 0, 14, 0);
                if (!obj)
                {
                    viewModel.ScrollViewOffset = 32;
                    viewModel.ScrollViewDif = 0;
                }
                else
                {
                    double sHeight = ShareData.ScrollViewerExtendHeight - ShareData.ScrollViewerScrollableHeight;
                    double iMax = sHeight * 32 * 18 / ShareData.ScrollViewerExtendHeight;
                    double iValue = ShareData.ScrollViewerOffset * 32 * 18 / ShareData.ScrollViewerExtendHeight;
                    // Once iValue reaches 32, both values are clamped to offset 32 and dif 0.
                    if (iValue < 32)
                    {
                        viewModel.ScrollViewOffset = iValue;
                        if (iMax + iValue < 32)
                        {
                            if (iMax < 28)
                            {
                                if (iMax < 0)
                                {
                                    viewModel.ScrollViewDif = 0;
                                }
                                else
                                {
                                    viewModel.ScrollViewDif = 32 - (iValue + 28);
                                }
                            }
                            else
                            {
                                viewModel.ScrollViewDif = 32 - (iMax + iValue);
                            }
                        }
                        else
                        {
                            viewModel.ScrollViewDif = 0;
                        }
                    }
                    else
                    {
                        viewModel.ScrollViewOffset = 32;
                        viewModel.ScrollViewDif = 0;
                    }
                }
            }
        }

        private void ViewModel_ShowCacheWarnning()
        {
            // RunSync shows the error modally and blocks the caller until it is dismissed.
            DispatcherHelper.RunSync(() =>
            {
                MessageBoxHelper.MessageError(this, FindResource("CacheNoEnough").ToString(), FindResource("Button_Confirm").ToString());
            });
        }

        //除去同名文件导致的错误
        private void ViewModel_CreateErrorAction(string obj)
        {
            // RunAsync queues the error on the UI thread and returns at once, with the main window
            // as owner.
            DispatcherHelper.RunAsync(() =>
            {
                PopupDialogHelper.MessageError(Application.Current.MainWindow, obj);
            });
        }

        /// <summary>
        /// 取消图片的选择状态
        /// </summary>
        private void CancelAllListBoxItem()
        {
            // RunSync clears the selection before the caller continues.
            DispatcherHelper.RunSync(() =>
            {
                listB.SelectedIndex = -1;
            });
        }

        /// <summary>
        /// Returns true when the user confirms with the red button, or when no notice exists for
        /// the operation type. For example, type X looks up "GalleryDeleteCommitNotice_X", and
        /// TryFindResource yields null if that key is missing. If a button label lookup throws
        /// ResourceReferenceKeyNotFoundException, result stays true. Any other exception is logged
        /// and returns false.
        /// </summary>
        private bool DeleteGalleryTwiceCommiteWindow(GalleryOperateType operateType)
        {
            bool result = true;
            try
            {
                var message = TryFindResource(string.Format("GalleryDeleteCommitNotice_{0}", operateType.ToString()));
                if (message != null)
                {
                    result = MessageBoxResult.OK.Equals(MessageBoxHelper.MessageOKCancelRedButton(Application.Current.MainWindow, message.ToString(), FindResource("Button_Delete") as string, FindResource("Button_Cancel") as string));
                }
            }
            catch (ResourceReferenceKeyNotFoundException)
            {
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
                result = false;
            }
            return result;
        }


        /// <summary>
        ///  回到主页面
        /// </summary>
        private void ViewModel_CloseAlbumDetail()
        {
            // Runs asynchronously on the UI thread. It only acts when a preview is shown: it
            // disposes the preview, clears the host content and clears the shared visibility flag.
            DispatcherHelper.RunAsync(() =>
            {
                if (albumDetail.Content != null)
                {
                    (albumDetail.Content as AlbumDetailDisplay).Dispose();
                    albumDetail.Content = null;
                    ShareData.isAlbumDetailVisibility = false;
                }
            });
        }

        /// <summary>
        /// Shows the date picker modally over the main window. A selectedDate of 0 means nothing
        /// was picked. Any other value is broadcast as "ChangeScrollLoacation" for scrolling. Close
        /// is called after ShowDialog has returned.
        /// </summary>
        private void ViewModel_ShowDatePickerAction(List<DatePickerItem> lists)
        {
            AlbumDatePickerControl alDate = new AlbumDatePickerControl(lists);
            alDate.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            alDate.Owner = Application.Current.MainWindow;
            alDate.ShowDialog();
            int iSelectedDate = alDate.selectedDate;
            if (iSelectedDate != 0)
            {
                Messenger.Instance().Notify("ChangeScrollLoacation", iSelectedDate);
            }
            alDate.Close();
        }

        #region 进入图片预览界面

        #region 双击图片进入预览界面

        /// <summary>
        /// Only a left-button double click on an Image item opens the preview, and nothing opens
        /// while album "default-album-3" is shown. Handled is set for every left double click
        /// outside that album, including clicks on non-image items.
        /// </summary>
        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
             if (e.LeftButton == MouseButtonState.Pressed)
             {
                if ("default-album-3".ToString().Equals(viewModel.currentShowAblumId))
                {
                    return;
                }
                 GalleryFile model = ((ListBoxItem)sender).DataContext as GalleryFile;
                 if (model != null && model.GalleryItemType == GalleryItemType.Image)
                 {
                    LoadDetailDisplay(model);
                 }
                e.Handled = true;
             }
        }
       
        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="model"></param>
        private void LoadDetailDisplay(GalleryFile model)
        {
            if (albumDetail.Content != null)
            {
                (albumDetail.Content as AlbumDetailDisplay).Dispose();
            }
            // 日期分类情况下，无需按相册来源加载图片，这时直接将所有的可见的gallery设为预览源
            if (viewModel.IsDateGroupType)
            {
                _detailDisplay = new AlbumDetailDisplay(model, new System.Collections.ObjectModel.ObservableCollection<GalleryFile>(viewModel.originalSource.Where(x => !x.IsRecycle)), CurrentGalleryStatus.Picture);
            }
            else
            {
                _detailDisplay = new AlbumDetailDisplay(model, viewModel.DisplaySource, CurrentGalleryStatus.Picture, viewModel.CurrentShowAlbumId);
            }
            //因为预览暂时不支持导出，故不统计
            AppManager.Instance.GalleryAlbums.GalleryGoToNextOrBackStep(CurrentGalleryStatus.Picture, false);
            // Lets the picture preview open the burst view through LoadContinuousShooting.
            _detailDisplay.LoadContinuousShooting += LoadContinuousShooting;
            //先清空已有的绑定，如果有重复绑定的情况，拖动会报异常
            viewModel.RemoveDetailItem = null;
            viewModel.RemoveDetailItem += _detailDisplay.RemoveDetail;
            albumDetail.Content = _detailDisplay;
            viewModel.CurrentGalleryStatus = CurrentGalleryStatus.Picture;
            ShareData.isAlbumDetailVisibility = true;
        }
        #endregion

        #region 进入连拍预览界面

        /// <summary>
        /// Opens the burst preview for the model. If GetContinuousList returns null or an empty
        /// list, nothing happens and the current preview stays. The burst view gets PreviousPage
        /// but no LoadContinuousShooting hook. Setting _detailDisplay to null marks burst mode for
        /// KeyDownHandle.
        /// </summary>
        private void LoadContinuousShooting(GalleryFile model)
        {
            List<GalleryFile> continuousList = viewModel.GetContinuousList(model, true);
            if (continuousList != null && continuousList.Count > 0)
            {
                // Logs the page switch with the item id and the number of burst items.
                OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.GALLERY_ALBUM_LOAD_CAMERA_CONTINUOUS, OperateType.PICTURE, null, 1, OperationLogManger.GetExtend(Pairing.PairedWith("id", model.UniqueId), Pairing.PairedWith("num", continuousList.Count)), 0);
                if (albumDetail.Content != null)
                {
                    (albumDetail.Content as AlbumDetailDisplay).Dispose();
                }
                ObservableCollection<GalleryFile> items = new ObservableCollection<GalleryFile>(continuousList);
                AlbumDetailDisplay albumDetaiDisplayContinuous = new AlbumDetailDisplay(model, items, CurrentGalleryStatus.ContinuousShooting);
                // Existing RemoveDetail subscribers are cleared before the burst preview subscribes.
                viewModel.RemoveDetailItem = null;
                viewModel.RemoveDetailItem += albumDetaiDisplayContinuous.RemoveDetail;
                albumDetaiDisplayContinuous.PreviousPage += PreviousPage;

                albumDetail.Content = albumDetaiDisplayContinuous;
                _detailDisplay = null;
            }
        }
        #endregion

        /// <summary>
        /// Back navigation from the burst view. It reopens the normal picture preview for the
        /// model, and LoadDetailDisplay disposes the burst view first.
        /// </summary>
        private void PreviousPage(GalleryFile model)
        {
            ShareData.isAlbumDetailVisibility = true;
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.GALLERY_ALBUM_CAMERA_BACK_PICTURE, OperateType.PICTURE, null, 1, OperationLogManger.GetExtend(Pairing.PairedWith("id", model.UniqueId)), 0);

            LoadDetailDisplay(model);
        }

        #endregion
        /// <summary>
        /// Searches only the direct visual children of obj and returns the first one of type T, or
        /// null. It does not search deeper levels.
        /// </summary>
        public T GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject child = null;
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    return child as T;
                }
            }
            return default(T);
        }
        /// <summary>
        /// The two known popup types show an error message over the main window. Other types show
        /// nothing. In every case the method returns the _popup field unchanged.
        /// </summary>
        public Window CreatePopup(PopupType.PopupEnum popupType, params object[] param)
        {
            if (PopupType.PopupEnum.RecycleSizeTooBig == popupType)
            {
                PopupDialogHelper.MessageError(Application.Current.MainWindow, FindResource("ServerBusy") as string);
            }
            else if (PopupType.PopupEnum.GetLatestVersionFailed == popupType)
            {
                PopupDialogHelper.MessageError(Application.Current.MainWindow, FindResource("GetVersionFaild") as string);
            }
            return _popup;
        }
        public void ClosePopup()
        {
            _popup.Close();
        }
        #region 拖拽功能
        
        /// <summary>
        /// list移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listB_MouseMove(object sender, MouseEventArgs e)
        {
            _AdornerLayer = null;
            if (!(sender is ListBox))
                return;
            _dragAlbumItemModels = new List<GalleryFile>();
            ListBox listbox;
            listbox = sender as ListBox;

            Point currentPosition = e.GetPosition(listbox);
            if (viewModel.IsDateGroupType)
            {
                Messenger.Instance().Notify("SetDateTextVisible", currentPosition.Y);
            }
            if (GlobalConstDescription.CANNOTMOVESYSTEMALBUMIDS.Contains(viewModel.currentShowAblumId))
                return;
            if (Mouse.LeftButton != MouseButtonState.Pressed
                || !AllowDrop || !bIsDraging || Equals(lastLeftButtonDownPosition, currentPosition))
                return;

            HitTestResult hitTestResult = VisualTreeHelper.HitTest(listbox, currentPosition);
            if (hitTestResult == null) return;
            var visualHit = hitTestResult.VisualHit;
            if (visualHit == null) return;
            Grid sec = GalleryDragUtils.FindVisualParent<Grid>(visualHit);
            UIElement adornerArea = null;
            if (sec == null) return;
            // Chooses the element that carries the drag adorner from what was hit. An Image uses
            // the grid's image. A Border uses the grid's border, and that border's inner grid gets
            // the selected brush. A Panel or Path uses the image found through the enclosing
            // border and grid. If none is found, the whole grid is used.
            if (visualHit is Image)
            {
                adornerArea = GalleryDragUtils.FindVisualChild<Image>(sec);
            }
            if (visualHit is System.Windows.Controls.Border)
            {
                adornerArea = GalleryDragUtils.FindVisualChild<System.Windows.Controls.Border>(sec);
                if (adornerArea == null)
                {
                    adornerArea = GalleryDragUtils.FindVisualChild<Image>(GalleryDragUtils.FindVisualParent<Grid>(GalleryDragUtils.FindVisualParent<System.Windows.Controls.Border>(visualHit)));
                }
                else
                {
                    Grid selectGrid = GalleryDragUtils.FindVisualChild<Grid>(adornerArea);
                    if (selectGrid != null)
                    {
                        selectGrid.Background = FindResource("AlbumItemSelectedBackgroundBursh") as SolidColorBrush;
                        adornerArea = selectGrid;
                    }
                }
            }

            if (visualHit is Panel || visualHit is System.Windows.Shapes.Path)
            {
                adornerArea = GalleryDragUtils.FindVisualChild<Image>(GalleryDragUtils.FindVisualParent<Grid>(GalleryDragUtils.FindVisualParent<System.Windows.Controls.Border>(visualHit)));
            }
            if (adornerArea == null)
            {
                adornerArea = sec;
            }
            GalleryFile selectedProductItemModel = sec.DataContext as GalleryFile;

            if (selectedProductItemModel == null || adornerArea == null || string.IsNullOrEmpty(selectedProductItemModel.AlbumId)
                || (!selectedProductItemModel.IsSelected && !selectedProductItemModel.IsToDragBeforeSelect)) return;
            _AdornerLayer = AdornerLayer.GetAdornerLayer(gdContent);
            DragDropAdorner adorner = null;
            try
            {
                if (viewModel.SelectDisplayAlbumItemModelList == null)
                {
                    viewModel.SelectDisplayAlbumItemModelList = new List<GalleryFile>();
                }
                // Pressing an unselected item and dragging it selects it first, so the drag count
                // and ids include it.
                if (!selectedProductItemModel.IsSelected)
                {
                    AppManager.Instance.GalleryAlbums.CanDownloadMoveGallery(true);
                    viewModel.SelectChanged(listB, true);
                }
                if (viewModel.SelectDisplayAlbumItemModelList.Count <= 0)
                {
                    return;
                }
                // The adorner is 104 by 104 and is given the number of selected items. If the
                // selection is still empty after SelectChanged, no drag starts.
                adorner = new DragDropAdorner(adornerArea, 104, 104, viewModel.SelectDisplayAlbumItemModelList.Count);
                _AdornerLayer.Add(adorner);
                _dragAlbumItemModels.AddRange(viewModel.GetSelectedGallery());
                if (!_dragAlbumItemModels.Contains(selectedProductItemModel))
                {
                    _dragAlbumItemModels.Add(selectedProductItemModel);
                }
                // The payload is the array of distinct UniqueIds. For example, selected items A
                // and B plus pressed item B give [A, B].
                object dragData = _dragAlbumItemModels.Select(o => o.UniqueId).Distinct().ToArray();
                viewModel.DragAlbumItemModelList = _dragAlbumItemModels;
                // DoDragDrop blocks until the drop or cancel, offering only Copy. The adorner is
                // removed afterwards, and also after an exception.
                DragDrop.DoDragDrop(listbox, dragData, DragDropEffects.Copy);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            if (_AdornerLayer != null) _AdornerLayer.Remove(adorner);
        }

        /// <summary>
        /// Redraws the adorner during the drag so it follows the mouse.
        /// </summary>
        private void listB_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (_AdornerLayer != null)
                _AdornerLayer.Update();
        }

        /// <summary>
        /// A left click on anything that is not a ListBoxItem clears the whole selection. A click
        /// on an Image item toggles selection through SelectChanged, unless the press began on a
        /// non-image item. A right click opens the context menu with its actions enabled for the
        /// current album. A left release ends drag tracking.
        /// </summary>
        private void listB_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(listB, e.GetPosition(listB));
            if (hitTestResult == null) return;
            Control lbi = hitTestResult.VisualHit.GetParentOfType<Control>();
            if (lbi != null && lbi.GetType().Name != "ListBoxItem" && e.ChangedButton == MouseButton.Left)
            {
                viewModel.CancelTotalItemCommand.Execute(null);
                return;
            }
            if (lbi.DataContext != null)
            {
                GalleryFile item = lbi.DataContext as GalleryFile;
                if (item != null && item.GalleryItemType == GalleryItemType.Image)
                {
                    // This condition reduces to "not selected, or left button", so a right click
                    // on an already selected item keeps the selection for the menu.
                    if (!item.IsSelected || (item.IsSelected && e.ChangedButton == MouseButton.Left))
                    {
                        if (!isEmptyDrag)
                        {
                            viewModel.SelectChanged(listB);
                        }
                    }
                }
            }

            if (e.ChangedButton == MouseButton.Right)
            {
                if (lbi != null && lbi.GetType().Name != "ListBoxItem")
                {
                    viewModel.CancelTotalItemCommand.Execute(null);
                    return;
                }
                #region 右键菜单
                if (viewModel.SelectDisplayAlbumItemModelList != null && viewModel.SelectDisplayAlbumItemModelList.Count() > 0)
                {
                    if (!string.IsNullOrEmpty(viewModel.currentShowAblumId))
                    {
                        // Album "default-album-3" only enables recover. Other albums enable
                        // download, disable recover, and enable move unless the album id is in
                        // CANNOTMOVESYSTEMALBUMIDS.
                        if (viewModel.currentShowAblumId.Equals("default-album-3"))
                        {
                            viewModel.DownLoadEnable = false;
                            viewModel.RecoverEnable = true;
                            viewModel.MoveEnable = false;
                        }
                        else
                        {
                            if (GlobalConstDescription.CANNOTMOVESYSTEMALBUMIDS.Contains(viewModel.currentShowAblumId))
                            {
                                viewModel.MoveEnable = false;
                            }
                            else
                            {
                                viewModel.MoveEnable = true;
                            }
                            viewModel.DownLoadEnable = true;
                            viewModel.RecoverEnable = false;
                        }
                    }
                    listB.ContextMenu.IsOpen = true;
                    e.Handled = true;
                    #endregion
                }
            }
            else if (e.ChangedButton == MouseButton.Left)
            {
                if (listB.SelectedIndex != -1 && GlobalConstDescription.CANNOTMOVESYSTEMALBUMIDS.Contains(viewModel.currentShowAblumId))
                {
                    AppManager.Instance.GalleryAlbums.CanDownloadMoveGallery(true);
                }
                // Clears the drag flags so the next mouse move cannot start a drag until the next
                // press.
                bIsDraging = false;
                isEmptyDrag = false;
            }
        }

        /// <summary>
        /// A press on an Image item records the press point, marks the item as about to be dragged
        /// and enables drag tracking. A press on anything else sets isEmptyDrag and, when one item
        /// is selected outside multi-select mode, clears that selection.
        /// </summary>
        private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            dragSelectAlbumItem = (sender as ListBoxItem)?.DataContext as GalleryFile;
            if (dragSelectAlbumItem == null || dragSelectAlbumItem.GalleryItemType != GalleryItemType.Image)
            {
                isEmptyDrag = true;
                if (viewModel.SelectDisplayAlbumItemModelList?.Count == 1 && (!viewModel.MultipleSelectedMode))
                {
                    viewModel.CancelTotalItemCommand.Execute(null);
                }
                return;
            };
            lastLeftButtonDownPosition = e.GetPosition(listB);
            dragSelectAlbumItem.IsToDragBeforeSelect = true;
            bIsDraging = true;
        }

        private void listB_DragOver(object sender, DragEventArgs e)
        {
            //拖动到快捷相册高亮
            InitAlbumListHighlightBack?.Invoke();
        } 
        #endregion

        /// <summary>
        /// 点击ESC取消相册中多选的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyDownHandle(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (viewModel.CurrentGalleryStatus.Equals(CurrentGalleryStatus.Normal))
                {
                    viewModel.CancelTotalItemCommand.Execute(null);
                }
            }
            else if (e.Key == Key.Delete)
            {
                // 在连拍预览过程中点击删除无效
                if (albumDetail.Content != null && ((albumDetail.Content as AlbumDetailDisplay).Visibility == Visibility.Visible && _detailDisplay == null))
                {
                    return;
                }
                viewModel.DeleteCommand.Execute(null);
            }
        }

        /// <summary>
        /// Hides the date text on leaving the list, except in multi-select mode.
        /// </summary>
        private void listB_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!viewModel.MultipleSelectedMode)
            {
                Messenger.Instance().Notify("HiddenDateText");
            }
        }

        private void listB_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// The first change after Ctrl+A only clears the isCtrlA flag. Shift plus an arrow key
        /// extends the selection through SelectChanged, with selectedDone guarding against
        /// re-entry. A Picture-type item selected while a Picture-type item was pressed is
        /// deselected, and Shift extends the selection when the pressed item is of another type.
        /// Any selection in an album listed in CANNOTMOVESYSTEMALBUMIDS re-runs
        /// CanDownloadMoveGallery(true).
        /// </summary>
        private void listB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (viewModel.isCtrlA)
            {
                viewModel.isCtrlA = false;
                return;
            }
            if (Keyboard.IsKeyDown(Key.Left) || Keyboard.IsKeyDown(Key.Right) || Keyboard.IsKeyDown(Key.Up) || Keyboard.IsKeyDown(Key.Down))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    if (listB.SelectedIndex != -1 && selectedDone)
                    {
                        selectedDone = false;
                        viewModel.SelectChanged(listB, false);
                        selectedDone = true;
                        e.Handled = true;
                    }
                }
            }
            if (listB.SelectedIndex != -1 && listB.SelectedItem != null && (listB.SelectedItem as GalleryFile).GalleryItemType == GalleryItemType.Picture)
            {
                if (dragSelectAlbumItem != null && dragSelectAlbumItem.GalleryItemType == GalleryItemType.Picture)
                {//解决拖动的时候选中了图片组
                    listB.SelectedIndex = -1;
                }
                else if (dragSelectAlbumItem != null && dragSelectAlbumItem.GalleryItemType != GalleryItemType.Picture && listB.SelectedItems.Count > 0)
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        viewModel.SelectChanged(listB, false);
                    }
                }
            }
            if (listB.SelectedIndex != -1 && GlobalConstDescription.CANNOTMOVESYSTEMALBUMIDS.Contains(viewModel.currentShowAblumId))
            {
                AppManager.Instance.GalleryAlbums.CanDownloadMoveGallery(true);
            }
        }
        /// <summary>
        /// Clicking the background clears a single selection made outside multi-select mode and
        /// ends the empty-drag state. Handled stops the click from reaching the list.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (viewModel.SelectDisplayAlbumItemModelList?.Count == 1 && (!viewModel.MultipleSelectedMode))
            {
                listB.SelectedIndex = -1;
                viewModel.SelectChanged(listB);
            }
            isEmptyDrag = false;
            e.Handled = true;
        }

        private void Grid_DragEnter(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Places the label at the thumb height. For example, ActualHeight 400, Value 75 and
        /// Maximum 100 give top = 400 - 300 = 100, so the label sits at 80. ShowMark(1, 1) makes it
        /// visible without a fade-in, and the restarted hide timer fades it out one second later.
        /// </summary>
        private void MouseWheelAction()
        {
            try
            {
                markLine.Visibility = Visibility.Collapsed;
                markHiddenTimer.Stop();
                var top = (timeSlider.ActualHeight - (timeSlider.Value / timeSlider.Maximum) * timeSlider.ActualHeight);
                Canvas.SetTop(labelText, top - 20);
                ShowMark(1, 1);
                markHiddenTimer.Start();
            }
            catch (Exception exc)
            {
                LogHelper.WriteErrorLog(exc.Message);
            }
        }

        /// <summary>
        /// Recomputes the label text for the stored mouse Y on each tick. Parsing expects a
        /// "yyyyMMdd" string and shows it as "yyyy-MM-dd". An empty string gives an empty label,
        /// and a parse failure is logged.
        /// </summary>
        private void MarkRefresh(object sender, EventArgs e)
        {
            try
            {
                // Maps Y to a slider value. For example, Y 100 with ActualHeight 400 and Maximum
                // 1000 gives 250.
                var value = ((currentMousePosition) / timeSlider.ActualHeight) * timeSlider.Maximum;
                var date = AppManager.Instance.VirtualPannel.GetDateByMouse(value);
                if (!string.IsNullOrEmpty(date))
                {
                    DateTime dt = DateTime.ParseExact(date, "yyyyMMdd", null);
                    viewModel.DateMarkText = dt.ToString("yyyy-MM-dd");
                }
                else
                {
                    viewModel.DateMarkText = string.Empty;
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteErrorLog(exc.Message);
            }
        }

        private void HiddenMark(object sender, EventArgs e)
        {
            markHiddenTimer.Stop();
            HiddeMark();
        }

        /// <summary>
        /// Runs on every move over the canvas. It restarts the refresh timer and shows the mark
        /// line. A Y beyond the slider's Height or below 0 leaves everything else unchanged.
        /// Otherwise it moves the label to the mouse and updates its date.
        /// </summary>
        private void Slider_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                markRefreshTimer.Stop();
                markLine.Visibility = Visibility.Visible;
                Point point = e.GetPosition(timeSlider);
                if (point.Y > timeSlider.Height || point.Y < 0)
                {
                    return;
                }
                currentMousePosition = point.Y;
                var value = ((point.Y) / timeSlider.ActualHeight) * timeSlider.Maximum;
                currentSliderValue = value;
                var date = AppManager.Instance.VirtualPannel.GetDateByMouse(value);
                if (!string.IsNullOrEmpty(date))
                {
                    DateTime dt = DateTime.ParseExact(date, "yyyyMMdd", null);
                    viewModel.DateMarkText = dt.ToString("yyyy-MM-dd");
                }
                else
                {
                    viewModel.DateMarkText = string.Empty;
                }
                Canvas.SetTop(labelText, point.Y - 20);
                markRefreshTimer.Start();
                // With the button held, the view is skipped to Maximum minus the value. For
                // example, 1000 - 250 gives 750, because the slider's top is its maximum.
                if (Mouse.LeftButton == MouseButtonState.Pressed)//如果按下左键滑动，改变主面板信息
                {
                    viewModel.TimeLineVisibility = Visibility.Collapsed;
                    viewModel.TimeLineSkipCommand.Execute(timeSlider.Maximum - currentSliderValue);
                }
                
            }
            catch (Exception exc)
            {
                LogHelper.WriteErrorLog(exc.Message);
            }
        }

        /// <summary>
        /// Puts the start label at fraction obj of the canvas height, centred on its own height,
        /// and the end label centred on the canvas bottom. For example, canvas 400, obj 0.25 and a
        /// 20-high label give 90 for the start label and 390 for the end label.
        /// </summary>
        private void PostionPerChange(double obj)
        {
            var startPositon = canvas.ActualHeight * obj - startYear.ActualHeight / 2;
            var endPosition = canvas.ActualHeight - endYear.ActualHeight / 2;
            Canvas.SetTop(startYear, startPositon);
            Canvas.SetTop(endYear, endPosition);
        }

        /// <summary>
        /// Cancels a pending fade-out and fades the label in from 0.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            markHiddenTimer.Stop();
            ShowMark(0, 1);
        }

        /// <summary>
        /// Returns when the label is already fully opaque, so an animation cannot jump it back to
        /// the from value. Begin(this) resolves labelText by name in this control's name scope.
        /// </summary>
        private void ShowMark(double from, double to)
        {
            if (labelText.Opacity == 1)
            {
                return;
            }
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = from;
            animation.To = to;
            animation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
            Storyboard.SetTargetName(animation, labelText.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Grid.OpacityProperty));
            Storyboard sb = new Storyboard();
            sb.Children.Add(animation);
            sb.Begin(this);
        }

        /// <summary>
        /// Always animates opacity from 1 to 0, even when the label is already hidden.
        /// </summary>
        private void HiddeMark()
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 1;
            animation.To = 0;
            animation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
            Storyboard.SetTargetName(animation, labelText.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Grid.OpacityProperty));
            Storyboard sb = new Storyboard();
            sb.Children.Add(animation);
            sb.Begin(this);
        }

        /// <summary>
        /// Leaving the thumb shows the timeline again, stops the date refresh and fades the label
        /// out.
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            viewModel.TimeLineVisibility = Visibility.Visible;
            markRefreshTimer.Stop();
            HiddeMark();
        }

        /// <summary>
        /// A press on the slider collapses the timeline and jumps to the value from the last mouse
        /// move, not to where the slider's own Value lands. A failure, such as a sender that is not
        /// a Slider, is logged.
        /// </summary>
        private void Slider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                viewModel.TimeLineVisibility = Visibility.Collapsed;
                Slider slider = sender as Slider;
                viewModel.TimeLineSkipCommand.Execute(slider.Maximum - currentSliderValue);
            }
            catch(Exception ex)
            {
                LogHelper.WriteErrorLog("Slider_MouseLeftButtonDown" + ex.Message);
            }
           
        }

    }
    #endregion
}
