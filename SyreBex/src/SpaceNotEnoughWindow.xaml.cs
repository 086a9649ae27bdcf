/*
 * Shows the not-enough-space dialog, bound to a fresh SpaceNotEnoughViewModel as its DataContext.
 * Both button handlers only close the window and set no DialogResult, so the caller cannot tell
 * which one was pressed.
 */
using SyreBex.Common;
using SyreBex.Controls;
using SyreBex.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SyreBex.Service.OperationLog;

namespace SyreBex {
    /// <summary>
    /// SpaceNotEnoughWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SpaceNotEnoughWindow : CommonWindow {
        private SpaceNotEnoughViewModel _spaceNotEnoughViewModel;
        public SpaceNotEnoughWindow() {
            InitializeComponent();
            _spaceNotEnoughViewModel = new SpaceNotEnoughViewModel();
            this.DataContext = _spaceNotEnoughViewModel;
        }
        private void Button_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
        private void Button_Click_1(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
