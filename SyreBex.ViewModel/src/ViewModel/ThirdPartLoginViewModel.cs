/*
 * Drives the third-party sign-in browser. The view shows a wait indicator until LoadCommand runs,
 * which swaps it for the browser and triggers loading of Model.Url.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model;
using System.Windows;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 第三方帐号登录窗口：Model.Url 由登录窗口在创建后给出，窗口加载后执行 LoadCommand 打开它；
    /// 取得授权码后的登录由 BaseLoginViewModel 完成
    /// </summary>
    public class ThirdPartLoginViewModel : BaseLoginViewModel
    {
        public RelayCommand LoadCommand { get; private set; }

        public ThirdPartLoginViewModel()
        {
            Model = new BaseLoginModel();
            LoadCommand = new RelayCommand(Load);
        }

        /// <summary>
        /// 浏览器此时已创建：显示它并重新发出 Url（Url 即使未变也会通知），让浏览器载入页面
        /// </summary>
        private void Load()
        {
            // Hides the wait indicator and shows the browser before the Url notification below.
            Model.WaitVisibility = Visibility.Collapsed;
            Model.BrowserVisibility = Visibility.Visible;
            Model.Url = Model.Url;
        }
    }
}
