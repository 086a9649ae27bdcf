using CefSharp;
using SyreBex.Common.EventParameter;
using System.Windows;

namespace SyreBex.WebBrowser.Handlers
{
    /// <summary>
    /// Alerts and every unlisted dialog type are suppressed. A confirm goes to the client's prompt
    /// box. A prompt shows a notice first, then is suppressed too.
    /// </summary>
    public class JsDialogHandler : IJsDialogHandler
    {
        public bool OnJSDialog(IWebBrowser browserControl, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            switch (dialogType)
            {
                case CefJsDialogType.Alert:
                    suppressMessage = true;
                    return false;
                case CefJsDialogType.Confirm:
                    // Returning true means this handler owns the dialog: the client's prompt box
                    // asks, and the user's choice answers the page.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        var window = System.Windows.Application.Current.MainWindow;
                        var prompt = new PromptModel(window.FindResource("Prompt_Title") as string, messageText,
                            window.FindResource("Prompt_ConfirmButton") as string, window.FindResource("Prompt_CancelButton") as string);
                        new ShowBoxEventArgs(prompt, ok => callback.Continue(ok));
                    }));
                    return true;
                case CefJsDialogType.Prompt:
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
            // False lets CEF show its default before-unload dialog.
            return false;
        }

        public void OnResetDialogState(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public void OnDialogClosed(IWebBrowser browserControl, IBrowser browser)
        {
        }


        public bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback)
        {
            return false;
        }
    }
}
