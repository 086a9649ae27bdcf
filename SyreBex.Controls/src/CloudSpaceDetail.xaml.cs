/*
 * Code-behind that only loads the control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 云空间管理中所选项的详情与备份列表
    /// </summary>
    public partial class CloudSpaceDetail : UserControl
    {
        public CloudSpaceDetail()
        {
            InitializeComponent();
        }
    }
}
