/*
 * Holds the gallery zoom slider position and turns slider drags and double-clicks into gallery
 * layout changes and operation-log entries. The position starts at 6, or at the saved
 * GalleryRowCount when user properties exist. All changes go through CurrentPosion. A drag runs
 * ChangeSliderValue, which re-lays out gallery rows from the current position and logs the change.
 * A double-click runs PositionToMaxOrMin, which logs a maximize or minimize event and moves the
 * slider while the row-slider log lock is held. Two public methods set the position directly
 * without calling the gallery.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Service.OperationLog;
using System;
using System.Collections.Generic;

namespace SyreBex.Gallery.ViewModel
{
    public class GalleryZoomControlViewModel : BindableBase, IGalleryZoom
    {
        private bool _isNeedSave;

        /// <summary>
        /// 命令，双击滚动条到最大或者最小
        /// </summary>
        public RelayCommand<object> PositionToMaxOrMinCommand { get; set; }

        /// <summary>
        /// 命令，滚动条改变值
        /// </summary>
        public RelayCommand<object> ChangeSliderValueCommand { get; set; }

        /// <summary>
        /// 水平滚动条当前的滑动位置
        /// </summary>
        public double CurrentPosion
        {
            get
            {
                return _currentPosion;
            }
            set
            {
                SetProperty<double>(ref this._currentPosion, value, null);
            }
        }

        /// <summary>
        /// 是否需要保存布局
        /// </summary>
        public bool IsNeedSave
        {
            get
            {
                return _isNeedSave;
            }
            set
            {
                SetProperty<bool>(ref this._isNeedSave, value);
            }
        }

        /// <summary>
        /// 定义该控件初始化滚动时和双击时的初始值
        /// </summary>
        private double _currentPosion = 6;

        public GalleryZoomControlViewModel()
        {
            PositionToMaxOrMinCommand = new RelayCommand<object>(PositionToMaxOrMin);
            ChangeSliderValueCommand = new RelayCommand<object>(ChangeSliderValue);

            // Without saved user properties, the field initializer's value of 6 remains the
            // starting position.
            if (ShareData.OtherUserProperties !=  null)
            {
                //本地进行滑块位置初始化
                CurrentPosion = ShareData.OtherUserProperties.GalleryRowCount;
            }
        }

        /// <summary>
        /// Raised as the first step of ChangeSliderValue, before the layout change, and only when a
        /// handler is attached.
        /// </summary>
        public event Action GetFocusAction;

        /// <summary>
        /// 当拖动滑块的时候改变布局
        /// </summary>
        /// <param name="needSaveValue">是否需要保存布局</param>
        private void ChangeSliderValue(object needSaveValue)
        {
            //改变焦点让效果应用
            GetFocusAction?.Invoke();

            bool needSave;
            // TryParse leaves needSave false when the parameter is null or is not "True" or
            // "False" in any letter case. A missing parameter therefore counts as false.
            bool.TryParse(needSaveValue?.ToString(), out needSave);
            IsNeedSave = needSave;

            // The second argument is the inverse of IsNeedSave. For example, a parameter of "True"
            // passes false.
            AppManager.Instance.Gallery.ChangePerRowNumber(CurrentPosion, !IsNeedSave);

            // LayoutValue comes from the saved GalleryRowCount, not from CurrentPosion. A count of
            // 4 logs 4 * -2 + 12 = 4, and a count of 6 logs 0. ShareData.OtherUserProperties must
            // be non-null at this point.
            OperationLogManger.Instance.OperateBisicLog(Common.Enum.OperateBisicEventType.GalleryRowSliderChange, Common.Enum.OperateType.SingleClick,
              new Dictionary<string, object> {
                  { "LayoutValue", ShareData.OtherUserProperties.GalleryRowCount * -2 + 12 },
                  { "total", AppManager.Instance.Gallery.GetOriginalSource().Count}
              });
        }

        /// <summary>
        /// 当双击滑块的时候将滑块移动到最大，或者最小，更改相应布局
        /// </summary>
        private void PositionToMaxOrMin(object type)
        {
            // Takes the GalleryRowSliderChange lock. It is paired with ReleaseLocker as the last
            // step of this method, so the position change below happens while the lock is held.
            OperationLogActionWithLock<Common.Enum.OperateBisicEventType>.GetLocker(Common.Enum.OperateBisicEventType.GalleryRowSliderChange, true);
            // type.ToString() throws when the command parameter is null. "0" logs GalleryMaximize
            // and "3" logs GalleryMinimize. Any other value moves the slider but adds no log entry
            // here.
            if ("0".Equals(type.ToString()))
            {
                OperationLogManger.Instance.OperateBisicLog(Common.Enum.OperateBisicEventType.GalleryMaximize, Common.Enum.OperateType.SingleClick,
               new Dictionary<string, object> {
                      { "total", AppManager.Instance.Gallery.GetOriginalSource().Count }
               });
            }
            else if ("3".Equals(type.ToString()))
            {
                OperationLogManger.Instance.OperateBisicLog(Common.Enum.OperateBisicEventType.GalleryMinimize, Common.Enum.OperateType.SingleClick,
                 new Dictionary<string, object> {
                               { "total", AppManager.Instance.Gallery.GetOriginalSource().Count } });
            }

            double value;
            // An unparsable parameter yields 0, so the slider moves to 0. A parameter of "3" moves
            // it to 3.
            double.TryParse(type.ToString(), out value);
            CurrentPosion = value;
            OperationLogActionWithLock<Common.Enum.OperateBisicEventType>.ReleaseLocker(Common.Enum.OperateBisicEventType.GalleryRowSliderChange);
        }

        /// <summary>
        /// 在画廊里点击切换到详情时，滑块位置恢复到最小状态的初始值
        /// </summary>
        public void InitGalleryDetailZoomStatus()
        {
            // Only sets the position. The gallery is not called and nothing is logged.
            CurrentPosion = 0;
        }

        /// <summary>
        /// 暂时滚动条对象对外新增的接口方法（用于后续Control.dll中控件迁移到VM.dll中时应用），滚动滑块，无需保存布局
        /// Gallery窗口(AlbumBrowser窗口)鼠标滚轮滑动，影响的滚动条位置，缩放比例对滚动条的影响, 不需要保存布局
        /// </summary>
        /// <param name="value">缩放比例</param>
        public void GalleryDetailZoomByScrollWheel(double value)
        {
            // Scales the zoom ratio by 100, so 0.25 becomes 25. IsNeedSave is left unchanged and
            // nothing is logged.
            CurrentPosion = value*100;
        }
    }
}
