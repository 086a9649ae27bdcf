/*
 * Shows a toast window that creates its own view model as the data context. When the window loads,
 * it makes OpenSyncDiskToast visible and starts a three-second timer. On the first tick, the timer
 * hides that element and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// ToastPrompt.xaml 的交互逻辑
    /// </summary>
    public partial class ToastPrompt : Window
    {
        private readonly ToastPromptViewModel _toastPromptViewModel;

        private readonly DispatcherTimer toastHiddenTimer = new DispatcherTimer();

        public ToastPrompt()
        {
            InitializeComponent();
            _toastPromptViewModel = new ToastPromptViewModel();
            DataContext = _toastPromptViewModel;

            toastHiddenTimer.Tick += HiddenToast;
            toastHiddenTimer.Interval = TimeSpan.FromSeconds(3);
        }

        private void HiddenToast(object sender, EventArgs e)
        {
            // The timer is stopped first so that it cannot tick again against a window that is
            // already closing.
            toastHiddenTimer.Stop();
            this.OpenSyncDiskToast.Visibility = Visibility.Collapsed;
            Close();
        }

        private void CommonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.OpenSyncDiskToast.Visibility = Visibility.Visible;
            toastHiddenTimer.Start();
        }
    }
}
