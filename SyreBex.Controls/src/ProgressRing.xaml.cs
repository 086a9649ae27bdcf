/*
 * Code-behind for a waiting indicator whose visuals are defined entirely in XAML.
 */
using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 转圈等待指示
    /// </summary>
    public partial class ProgressRing : UserControl
    {
        public ProgressRing()
        {
            InitializeComponent();
        }
    }
}
