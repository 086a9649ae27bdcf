/*
 * Code-behind that only loads the window's XAML; callers set Title and close the window.
 */
namespace SyreBex.Controls
{
    /// <summary>
    /// 等待框：显示 Title，由调用方关闭（没有关闭按钮）
    /// </summary>
    public partial class LoadingBoxWindow : CommonWindow
    {
        public LoadingBoxWindow()
        {
            InitializeComponent();
        }
    }
}
