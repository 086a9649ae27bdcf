/*
 * Prepares the postpone-update dialog: it reads the configured delay values in minutes, sorts
 * them, and formats up to three of them into option labels with localized hour or minute
 * templates, falling back to 60 and 180 when none are configured. The three time commands record
 * which option is selected in _currentTimeIndex, while OK and Cancel only log and raise
 * ComfirmWindowEventHandler or CloseWindowEventHandler for the view.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model.UpdateModels;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SyreBex.ViewModel.Update
{
    public class UpdateLazyTimeViewModel : BindableBase
    {
        #region 变量
        /// <summary>
        /// Selected option, 1 to 3, matching the three time commands, with the first option
        /// preselected. Neither event carries this value, so it has to be read from the field.
        /// </summary>
        public int _currentTimeIndex = 1;		         
        UpdateLazyModel _updateLazyModel = new UpdateLazyModel();
        #endregion

        #region 属性

        public UpdateLazyModel UpdateLazyInfo
        {
            get { return _updateLazyModel; }
            set
            {
                SetProperty(ref _updateLazyModel, value);
            }
        }

        #endregion

        #region 命令

        public RelayCommand ClickOkCommand { get; private set; }

        public RelayCommand ClickCancelCommand { get; private set; }

        public RelayCommand FirstTimeCommand { get; private set; }

        public RelayCommand SecondTimeCommand { get; private set; }

        public RelayCommand ThridTimeCommand { get; private set; }

        #endregion

        #region 事件
        public event Action CloseWindowEventHandler;

        public event Action ComfirmWindowEventHandler;

        #endregion

        #region 构造函数
        /// <summary>
        /// InitDatas runs last and reads Application.Current resources and ShareData, so both must
        /// be ready before construction.
        /// </summary>
        public UpdateLazyTimeViewModel()
        {
            ClickOkCommand = new RelayCommand(OkLazyUpdateClick);
            ClickCancelCommand = new RelayCommand(CancelUpdataClick);
            FirstTimeCommand = new RelayCommand(FirstTimeClick);
            SecondTimeCommand = new RelayCommand(SecondTimeClick);
            ThridTimeCommand = new RelayCommand(ThridTimeClick);
            InitDatas();
        }
        #endregion

        #region 实现
        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitDatas()
        {
            LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, "UpdateLazyTimeViewModel", "InitDatas", "Init Datas");
            // Four templates, singular and plural for hours and for minutes, each formatted with a
            // single number.
            string timeHour = Application.Current.FindResource("Update_Lazy_Time_Hour") as string;
            string timeMinute = Application.Current.FindResource("Update_Lazy_Time_Minute") as string;
            string timeHours = Application.Current.FindResource("Update_Lazy_Time_Hours") as string;
            string timeMinutes = Application.Current.FindResource("Update_Lazy_Time_Minutes") as string;

            List<int> timeList = new List<int>();
            // An empty configuration falls back to 60 and 180 minutes, which display as 1 hour and
            // 3 hours.
            if (ShareData.PcclientProperties.UpdataLazyTimes.Count() == 0)
            {
                timeList = new List<int>() { 60, 180 };
            }
            else
            {
                // Sorted ascending so the first option is always the shortest delay.
                timeList = ShareData.PcclientProperties.UpdataLazyTimes.OrderBy(p => p).ToList();
            }
            // With one value, the second option is left empty and hidden.
            if (timeList.Count <= 2)
            {
                // Rule for every option: 60 minutes or more shows value/60 hours with integer
                // division, singular when the quotient is 1; below 60, more than 1 uses plural
                // minutes and 1 or less singular. E.g. 90 gives 1 with the hour template, 180
                // gives 3 with hours, and 45 gives 45 minutes.
                if (timeList.ElementAtOrDefault(0) >= 60)
                {
                    if (timeList.ElementAt(0) / 60 <= 1)
                    {
                        _updateLazyModel.firstTime = string.Format(timeHour, timeList.ElementAt(0) / 60);
                    }
                    else
                    {
                        _updateLazyModel.firstTime = string.Format(timeHours, timeList.ElementAt(0) / 60);
                    }
                }
                else if (timeList.ElementAt(0) > 1)
                {
                    _updateLazyModel.firstTime = string.Format(timeMinutes, timeList.ElementAt(0));
                }
                else
                {
                    _updateLazyModel.firstTime = string.Format(timeMinute, timeList.ElementAt(0));
                }

                // With only one value, ElementAtOrDefault returns 0, which fails both tests and
                // the Count check, so secondTime is left unset.
                if (timeList.ElementAtOrDefault(1) >= 60)
                {
                    if (timeList.ElementAt(1) / 60 <= 1)
                    {
                        _updateLazyModel.secondTime = string.Format(timeHour, timeList.ElementAt(1) / 60);
                    }
                    else
                    {
                        _updateLazyModel.secondTime = string.Format(timeHours, timeList.ElementAt(1) / 60);
                    }
                }
                else if (timeList.ElementAtOrDefault(1) > 1)
                {
                    _updateLazyModel.secondTime = string.Format(timeMinutes, timeList.ElementAt(1));
                }
                else if (timeList.Count > 1)
                {
                    _updateLazyModel.secondTime = string.Format(timeMinute, timeList.ElementAt(1));
                }

                // Hidden, unlike Collapsed, keeps the option's layout space in the dialog.
                _updateLazyModel.secondTimeVisibility = timeList.Count > 1 ? Visibility.Visible : Visibility.Hidden;
                _updateLazyModel.thridTimeVisibility = Visibility.Hidden;
            }

            // Only the first three values are used and any further ones are ignored; the minute
            // tests run in reverse order but give the same result as above.
            if (timeList.Count >= 3)
            {
                if (timeList.ElementAtOrDefault(0) >= 60)
                {
                    if (timeList.ElementAt(0) / 60 <= 1)
                    {
                        _updateLazyModel.firstTime = string.Format(timeHour, timeList.ElementAt(0) / 60);
                    }
                    else
                    {
                        _updateLazyModel.firstTime = string.Format(timeHours, timeList.ElementAt(0) / 60);
                    }
                }
                else if (timeList.ElementAt(0) <= 1)
                {
                    _updateLazyModel.firstTime = string.Format(timeMinute, timeList.ElementAt(0));
                }
                else
                {
                    _updateLazyModel.firstTime = string.Format(timeMinutes, timeList.ElementAt(0));
                }

                if (timeList.ElementAtOrDefault(1) >= 60)
                {
                    if (timeList.ElementAt(1) / 60 <= 1)
                    {
                        _updateLazyModel.secondTime = string.Format(timeHour, timeList.ElementAt(1) / 60);
                    }
                    else
                    {
                        _updateLazyModel.secondTime = string.Format(timeHours, timeList.ElementAt(1) / 60);
                    }
                }
                else if (timeList.ElementAt(1) <= 1)
                {
                    _updateLazyModel.secondTime = string.Format(timeMinute, timeList.ElementAt(1));
                }
                else
                {
                    _updateLazyModel.secondTime = string.Format(timeMinutes, timeList.ElementAt(1));
                }

                if (timeList.ElementAtOrDefault(2) >= 60)
                {
                    if (timeList.ElementAt(2) / 60 <= 1)
                    {
                        _updateLazyModel.thridTime = string.Format(timeHour, timeList.ElementAt(2) / 60);
                    }
                    else
                    {
                        _updateLazyModel.thridTime = string.Format(timeHours, timeList.ElementAt(2) / 60);
                    }
                }
                else if (timeList.ElementAt(2) <= 1)
                {
                    _updateLazyModel.thridTime = string.Format(timeMinute, timeList.ElementAt(2));
                }
                else
                {
                    _updateLazyModel.thridTime = string.Format(timeMinutes, timeList.ElementAt(2));
                }

                _updateLazyModel.secondTimeVisibility = Visibility.Visible;
                _updateLazyModel.thridTimeVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 第三个时间
        /// </summary>
        private void ThridTimeClick()
        {
            _currentTimeIndex = 3;
        }

        /// <summary>
        /// 第一个时间
        /// </summary>
        private void FirstTimeClick()
        {
            _currentTimeIndex = 1;
        }
        /// <summary>
        /// 第二个时间
        /// </summary>
        private void SecondTimeClick()
        {
            _currentTimeIndex = 2;
        }
        /// <summary>
        /// 点击取消更新
        /// </summary>
        private void CancelUpdataClick()
        {
            LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, "UpdateLazyTimeViewModel", "CancelUpdataClick", "cancel updata");
            // Only logs and raises the event; no delay is stored here.
            CloseWindowEventHandler?.Invoke();
        }
        /// <summary>
        /// 点击确定更新
        /// </summary>
        private void OkLazyUpdateClick()
        {
            LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, "UpdateLazyTimeViewModel", "OkLazyUpdateClick", "lazy updata");
            // The event carries no value, so the chosen option stays in _currentTimeIndex.
            ComfirmWindowEventHandler?.Invoke();
        }
        #endregion
    }
}
