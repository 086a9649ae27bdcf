using SyreBex.Common.Mvvm;
using SyreBex.Gallery.Model;
using System;
using System.Collections.Generic;

namespace SyreBex.Gallery.ViewModel
{
    /// <summary>
    /// Backs the date picker: the months that hold photos (Date = yyyyMM) with their counts;
    /// choosing one jumps the timeline there.
    /// </summary>
    public class AlbumDatePickerViewModel : BindableBase
    {
        /// <summary>
        /// 月份列表
        /// </summary>
        public List<DatePickerItem> DatePickerItems { get; private set; }

        /// <summary>
        /// 命令 选择月份
        /// </summary>
        public RelayCommand<DatePickerItem> SelectCommand { get; set; }

        /// <summary>
        /// 命令 关闭
        /// </summary>
        public RelayCommand CloseCommand { get; set; }

        /// <summary>
        /// 选中的月份 yyyyMM
        /// </summary>
        public event Action<int> SelectAction;

        public event Action CloseAction;

        public AlbumDatePickerViewModel(List<DatePickerItem> list)
        {
            DatePickerItems = list ?? new List<DatePickerItem>();
            SelectCommand = new RelayCommand<DatePickerItem>(item =>
            {
                if (item != null)
                {
                    SelectAction?.Invoke(item.Date);
                }
            });
            CloseCommand = new RelayCommand(() => CloseAction?.Invoke());
        }
    }
}
