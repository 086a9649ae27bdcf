/*
 * Holds a single visibility value for a tile's spinner. It starts collapsed and is changed through
 * the base class's SetProperty.
 */
using System.Windows;
using SyreBex.Common.Mvvm;

namespace SyreBex.Controls
{
    /// <summary>
    /// 首页模块磁贴的状态
    /// </summary>
    public class MainWindowIndexItemViewModel : BindableBase
    {
        private Visibility _loadingVisibility = Visibility.Collapsed;

        /// <summary>
        /// 打开模块时的转圈，主界面在模块加载完后收起
        /// </summary>
        public Visibility LoadingVisibility
        {
            get { return _loadingVisibility; }
            set { SetProperty(ref _loadingVisibility, value); }
        }
    }
}
