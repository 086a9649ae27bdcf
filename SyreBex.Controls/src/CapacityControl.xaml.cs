/*
 * Code-behind for the usage bar: it swaps the two gradient stops between a normal colour pair and
 * a full colour pair. When loading completes, it flips the loading and visibility values on
 * whatever object is the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyreBex.Controls
{
    /// <summary>
    /// 云空间用量条，DataContext 为 CapacityUsageModel（008）。首页（MainWindowIndexControl）与空间窗口共用
    /// </summary>
    public partial class CapacityControl : UserControl
    {
        private static readonly Color NormalStart = Color.FromRgb(0x00, 0x7D, 0xFF);
        private static readonly Color NormalEnd = Color.FromRgb(0x00, 0xC3, 0xFF);
        private static readonly Color FullStart = Color.FromRgb(0xFA, 0x2A, 0x2D);
        private static readonly Color FullEnd = Color.FromRgb(0xFF, 0x7A, 0x45);

        public CapacityControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 空间将满时用量条变为红色
        /// </summary>
        public void ChangeGradientStopColor(bool isFull)
        {
            // Both stops switch together, so the gradient never mixes the two pairs.
            startStop.Color = isFull ? FullStart : NormalStart;
            endStop.Color = isFull ? FullEnd : NormalEnd;
        }

        /// <summary>
        /// 空间查询完成：收起转圈，显示用量条
        /// </summary>
        public void LoadingCapacityCompleted()
        {
            // Late-bound: a DataContext without settable ShowLoading and Visibility members throws
            // at run time; a null DataContext returns before any access.
            dynamic model = DataContext;
            if (model == null)
            {
                return;
            }
            model.ShowLoading = Visibility.Collapsed;
            model.Visibility = Visibility.Visible;
        }
    }
}
