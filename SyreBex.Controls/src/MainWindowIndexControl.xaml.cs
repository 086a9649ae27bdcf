/*
 * Home page code-behind. It forwards the full/normal flag to its embedded usage bar, and when that
 * bar is clicked it sends a notification by name through the messenger.
 */
using System.Windows.Controls;
using System.Windows.Input;
using SyreBex.Common.Mvvm;

namespace SyreBex.Controls
{
    /// <summary>
    /// 首页：顶部公告、用户信息加载与重试、空间用量、模块磁贴
    /// </summary>
    public partial class MainWindowIndexControl : UserControl
    {
        public MainWindowIndexControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 空间将满时用量条变为红色
        /// </summary>
        public void ChangeGradientStopColor(bool isFull)
        {
            capacity.ChangeGradientStopColor(isFull);
        }

        /// <summary>
        /// 点击用量条打开云空间窗口（主界面注册的 OpenCloudStorageCommand）
        /// </summary>
        private void Capacity_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The control holds no command itself; the receiver is found by the notification name.
            Messenger.Instance().Notify("OpenCloudStorageCommand");
        }
    }
}
