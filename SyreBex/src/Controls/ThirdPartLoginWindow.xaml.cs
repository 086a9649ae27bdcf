/*
 * Hosts a browser control for a third-party sign-in page and routes its events to
 * ThirdPartLoginViewModel, the window's data context. The page loads once the window is loaded,
 * and the browser is disposed when the window closes. Both a completed sign-in and an agreement
 * request end the dialog with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SyreBex.ViewModel;
using SyreBex.Interface;

namespace SyreBex.Controls
{
    /// <summary>
    /// ThirdPartLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdPartLoginWindow : BaseWindow, ILoginClose
    {
        private ThirdPartLoginViewModel _viewModel;

        public ThirdPartLoginWindow()
        {
            InitializeComponent();
            _viewModel = new ThirdPartLoginViewModel();
            DataContext = _viewModel;
            // The browser's events go to the view model's commands; a sign-in closes this window.
            ThirdLogin.Navigating += (sender, e) => _viewModel.NavigatingCommand.Execute(e);
            ThirdLogin.Navigated += (sender, e) => _viewModel.NavigatedCommand.Execute(e);
            ThirdLogin.Error += (sender, e) => _viewModel.NavigateErrorCommand.Execute(e);
            ThirdLogin.GetAuthCode += (sender, e) => _viewModel.GetAuthCodeCommand.Execute(e);
            _viewModel.CloseRequest.Raised += (sender, e) => LoginClose();

            this.Closed += ThirdPartLoginWindow_Closed;
            this.Loaded += ThirdPartLoginWindow_Loaded;
        }

        private void ThirdPartLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 加载Web页面
            _viewModel.LoadCommand.Execute(null);
        }

        private void ThirdPartLoginWindow_Closed(object sender, EventArgs e)
        {
            this.ThirdLogin.Dispose();
        }

        /// <summary>
        /// Setting DialogResult closes the window and makes ShowDialog return true, so it works
        /// only while the window is shown modally.
        /// </summary>
        public void LoginClose()
        {
            this.DialogResult = true;
        }

        public void OpenAgreement(string title, string services)
        {
            this.DialogResult = true;

            // The owner must implement ILoginClose; it gets the agreement request after this
            // dialog has been given its result.
            if (this.Owner != null)
                (this.Owner as ILoginClose).OpenAgreement(title, services);
        }
    }
}
