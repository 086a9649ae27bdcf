/*
 * Gives the batch gallery download window a close command that only raises CloseWindowAction;
 * without a handler the click does nothing.
 */
using SyreBex.Common.Mvvm;
using System;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 批量下载图库窗口：关闭经 CloseWindowAction 交给窗口
    /// </summary>
    public class LotsGalleryDownloadWindowViewModel : BindableBase
    {
        public event Action CloseWindowAction;

        public RelayCommand CloseWindowCommand { get; private set; }

        public LotsGalleryDownloadWindowViewModel()
        {
            CloseWindowCommand = new RelayCommand(() => CloseWindowAction?.Invoke());
        }
    }
}
