/*
 * Modal notice whose only code hides it on OK. Hiding instead of closing keeps the instance
 * usable, since a closed window cannot be shown again.
 */
using System.Windows;

namespace SyreBex.Controls
{
    /// <summary>
    /// 同步盘路径过长的提示。调用方保留一个实例反复 ShowDialog，所以按钮只隐藏窗口（隐藏即结束模态显示）
    /// </summary>
    public partial class PathLengthCheck : CommonWindow
    {
        public PathLengthCheck()
        {
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
