using CefSharp;
using CefSharp.WinForms;
using SyreBex.Interface;
using System.Windows;

namespace SyreBex.WebBrowser
{
    public class LoginControl : WinformWebBrowser, IAutoLogin, IWindowOperation
    {
        public LoginControl()
        {
        }

        public void AutoLogin()
        {
            LoginWithAt("/pcLogin");
        }

        public void RefreshPage(string url)
        {
            base.Refresh(url);
        }

        public void SetFocus()
        {
            _webBrowserChrome.Focus();
        }
    }
}
