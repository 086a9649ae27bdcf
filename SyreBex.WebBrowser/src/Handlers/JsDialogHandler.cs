/*
 * Replaces the browser's JavaScript dialogs. Alerts are suppressed and not shown at all. Confirms
 * appear as a WPF message box whose OK or Cancel is returned to the page. Prompts only show a
 * notice that they are unsupported and are then suppressed. Before-unload dialogs fall back to
 * CEF's default handling.
 */
using CefSharp;
using System.Windows;

namespace SyreBex.WebBrowser.Handlers
{
    public class JsDialogHandler : IJsDialogHandler
    {
        public bool OnJSDialog(IWebBrowser browserControl, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            switch (dialogType)
            {
                case CefJsDialogType.Alert:
                    // Setting suppressMessage and returning false drops the alert without showing
                    // anything, and the page does not wait.
                    suppressMessage = true;
                    return false;
                case CefJsDialogType.Confirm:
                    System.Windows.Application.Current.MainWindow.FindResource("Prompt_ConfirmButton");
                    System.Windows.Application.Current.MainWindow.FindResource("Prompt_CancelButton");
                    // Returning true means this handler owns the dialog; the looked-up resources
                    // are discarded and the callback receives the user's choice.
                    var confirmResult = MessageBox.Show(messageText, "系统提示", MessageBoxButton.OKCancel);
                    // Continue(true) reports OK to the page's confirm(); anything else reports
                    // cancel.
                    callback.Continue(confirmResult == MessageBoxResult.OK);
                    return true;
                case CefJsDialogType.Prompt:
                    // After the notice, control falls through to the suppression below, so the
                    // page's prompt gets no input dialog.
                    MessageBox.Show("系统不支持prompt形式的提示框", "系统提示");
                    break;
                default:
                    break;
            }
            suppressMessage = true;
            return false;
        }

        public bool OnJSBeforeUnload(IWebBrowser browserControl, IBrowser browser, string message, bool isReload, IJsDialogCallback callback)
        {
            return false;
        }

        public void OnResetDialogState(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public void OnDialogClosed(IWebBrowser browserControl, IBrowser browser)
        {
        }


        /// <summary>
        /// Returning false leaves the before-unload dialog to CEF's default behavior.
        /// </summary>
        public bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback)
        {
            return false;
        }
    }
}
