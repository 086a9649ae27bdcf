using System.Windows.Controls;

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
        /// 空间查询完成
        /// </summary>
        public void LoadingCapacityCompleted()
        {
            capacity.LoadingCapacityCompleted();
        }
    }
}
