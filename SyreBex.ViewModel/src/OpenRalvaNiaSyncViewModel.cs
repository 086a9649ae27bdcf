/*
 * Drives a three-step guide of GIF images with left and right arrows, and offers two buttons that
 * log a click and raise an event for the hosting window. GuideIndex, SelectedGuid, OpenLeft and
 * OpenRight form one piece of state. GuideChange and GuideIndexChange update them together, so the
 * shown image and the arrow visibility always match the index. The constructor must fill the image
 * list before InitGuide runs, because InitGuide reads its first entry. The first, second and third
 * guide visibilities are set only once, by LoadIniData.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Service.OperationLog;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SyreBex
{
    /// <summary>
    /// 云同步盘开启ViewModel
    /// </summary>
    public class OpenRalvaNiaSyncViewModel : BindableBase
    {
        #region 字段
        private Visibility _syncFirstGuide;
        public Visibility SyncFirstGuide
        {
            get { return _syncFirstGuide; }
            set { SetProperty(ref _syncFirstGuide, value); }
        }

        private Visibility _syncSecondGuide = Visibility.Collapsed;
        public Visibility SyncSecondGuide
        {
            get { return _syncSecondGuide; }
            set { SetProperty(ref _syncSecondGuide, value); }
        }

        private Visibility _syncThirdGuide = Visibility.Collapsed;
        public Visibility SyncThirdGuide
        {
            get { return _syncThirdGuide; }
            set { SetProperty(ref _syncThirdGuide, value); }
        }

        private Visibility _openLeft = Visibility.Collapsed;
        /// <summary>
        /// 左键显示状态
        /// </summary>
        public Visibility OpenLeft
        {
            get { return _openLeft; }
            set { SetProperty(ref _openLeft, value); }
        }

        private Visibility _openRight = Visibility.Collapsed;
        /// <summary>
        /// 右键显示状态
        /// </summary>
        public Visibility OpenRight
        {
            get { return _openRight; }
            set { SetProperty(ref _openRight, value); }
        }

        private ObservableCollection<string> _guideGifs;
        /// <summary>
        /// 引导图地址集合
        /// </summary>
        public ObservableCollection<string> GuideGifs
        {
            get { return _guideGifs; }
            set
            {
                _guideGifs = value;
                OnPropertyChanged("GuideGifs");
            }
        }

        private int _guideIndex;
        /// <summary>
        /// 当前引导图序号
        /// </summary>
        public int GuideIndex
        {
            get { return _guideIndex; }
            set
            {
                _guideIndex = value;
                OnPropertyChanged("GuideIndex");
            }
        }

        private string _selectedGuid;
        /// <summary>
        /// 当前引导图地址
        /// </summary>
        public string SelectedGuid
        {
            get { return _selectedGuid; }
            set
            {
                _selectedGuid = value;
                OnPropertyChanged("SelectedGuid");
            }
        }
        #endregion
        public OpenRalvaNiaSyncViewModel()
        {
            LoadIniData();
            // "Later" closes through CloseWindow, which leaves the closing itself to whoever
            // subscribes to OpenLaterAction.
            OpenLaterCommand = new RelayCommand(CloseWindow);
            SaveInfoCommand = new RelayCommand(SaveInfo);
            GuideChangeCommand = new RelayCommand<bool>(GuideChange);
            GuideIndexChangeCommand = new RelayCommand<int>(GuideIndexChange);            
            // This writes the field and not the GuideGifs setter, so no change notification is
            // raised for the list. It has to come before InitGuide, which indexes _guideGifs[0].
            _guideGifs = new ObservableCollection<string>() {
                "pack://application:,,,/RalvaNia.Controls;component/Images/firstGuide.gif",
                "pack://application:,,,/RalvaNia.Controls;component/Images/secondGuide.gif",
                "pack://application:,,,/RalvaNia.Controls;component/Images/thirdGuide.gif"
             };
            InitGuide();
        }

        private void GuideIndexChange(int obj)
        {
            // The accepted range 0 to 2 matches the three list entries. For example, -1 or 3
            // returns at once and leaves the index, image and arrows unchanged.
            if (obj < 0 || obj > 2)
            {
                return;
            }
            GuideIndex = obj;
            SelectedGuid = _guideGifs[GuideIndex];
            // The left arrow is hidden on the first image and the right arrow on the last. With
            // three images, index 1 shows both arrows.
            OpenLeft = GuideIndex == 0 ? Visibility.Collapsed : Visibility.Visible;
            OpenRight = GuideIndex == _guideGifs.Count - 1 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void InitGuide()
        {
            // Resets to the first image. Its arrow state is written out directly: no left arrow,
            // and a right arrow because more images follow.
            GuideIndex = 0;
            SelectedGuid = _guideGifs[GuideIndex];

            OpenLeft = Visibility.Collapsed;
            OpenRight = Visibility.Visible;
        }

        /// <summary>
        /// 引导图翻页
        /// </summary>
        /// <param name="isRightButton">是否是右键</param>
        private void GuideChange(bool isRightButton)
        {
            // Paging stops at either end instead of wrapping. A right click on index 2 of three,
            // or a left click on index 0, changes nothing.
            if (isRightButton && GuideIndex >= _guideGifs.Count - 1)
            {
                return;
            }
            if (!isRightButton && GuideIndex <= 0)
            {
                return;
            }
            
            // Trace: at index 0 a right click gives index 1, the second GIF and both arrows
            // visible. A second right click gives index 2, the third GIF and a hidden right arrow.
            GuideIndex = isRightButton ? GuideIndex + 1 : GuideIndex - 1;
            SelectedGuid = _guideGifs[GuideIndex];
            OpenLeft = GuideIndex == 0 ? Visibility.Collapsed : Visibility.Visible;
            OpenRight = GuideIndex == _guideGifs.Count - 1 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// 读取页面设置数据
        /// </summary>
        private void LoadIniData()
        {
            //初始化
            OpenLeft = Visibility.Collapsed;
            // Matches the arrow state InitGuide sets later for index 0.
            OpenRight = Visibility.Visible;
            SyncFirstGuide = Visibility.Visible;
            SyncSecondGuide = Visibility.Collapsed;
            SyncThirdGuide = Visibility.Collapsed;
        }

        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        private void CloseWindow()
        {
            // The click is logged with the close event type before subscribers run, so it is
            // recorded even when nobody handles the event.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TYPE_OPEN_WINDOW_CLOSE, OperateType.TYPE_CLICK, 1, null, 0);
            // If nothing has subscribed, the click only writes the log entry.
            if (OpenLaterAction != null)
            {
                OpenLaterAction();
            }
        }

        /// <summary>
        /// 保存当前页面设置
        /// </summary>
        private void SaveInfo()
        {
            // Same pattern as CloseWindow, but with the start event type and SaveAction.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TYPE_OPEN_WINDOW_START, OperateType.TYPE_CLICK, 1, null, 0);
            if (SaveAction != null)
            {
                SaveAction();
            }
        }

        /// <summary>
        /// 稍后开启
        /// </summary>
        public RelayCommand OpenLaterCommand { get; private set; }
        //稍后开启事件
        public event Action OpenLaterAction;

        /// <summary>
        /// 开启同步盘
        /// </summary>
        public RelayCommand SaveInfoCommand { get; private set; }
        //保存当前页面数据事件
        public event Action SaveAction;

        /// <summary>
        /// 切换引导图
        /// </summary>
        public RelayCommand<bool> GuideChangeCommand { get; private set; }
        /// <summary>
        /// 切换引导图
        /// </summary>
        public RelayCommand<int> GuideIndexChangeCommand { get; private set; }
    }
}
