/*
 * Code-behind for a user control whose content and behaviour come entirely from its XAML.
 */
using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 加载失败时的提示与刷新
    /// </summary>
    public partial class NavigateErrorControl : UserControl
    {
        public NavigateErrorControl()
        {
            InitializeComponent();
        }
    }
}
