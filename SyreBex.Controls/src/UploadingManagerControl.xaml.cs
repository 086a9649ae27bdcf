/*
 * Code-behind for the upload task panel; its layout and bindings come entirely from XAML.
 */
using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 主界面上的上传管理浮窗：可展开的上传任务列表（UploadExpander）
    /// </summary>
    public partial class UploadingManagerControl : UserControl
    {
        public UploadingManagerControl()
        {
            InitializeComponent();
        }
    }
}
