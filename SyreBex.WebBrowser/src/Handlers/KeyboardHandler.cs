/*
 * Adds browser shortcuts on raw key-down: F5 reloads, F12 opens developer tools, and F1 opens the
 * portal help page in the system's default handler. The method always returns false, so every key
 * also reaches the page.
 */
using SyreBex.Service;
using CefSharp;
using CefSharp.Enums;
using System.Diagnostics;
using System.Windows.Forms;

namespace SyreBex.WebBrowser.Handlers
{
    public class KeyboardHandler : IKeyboardHandler
    {
        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            return false;
        }

        public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            bool result = false;
            // Only RawKeyDown acts, so the key-up and char events of the same press never repeat
            // the action.
            if (type != KeyType.RawKeyDown)
            {
                return result;
            }
            switch (windowsKeyCode)
            {
                case (int)Keys.F5:
                    browserControl.Reload();
                    break;
                case (int)Keys.F12:
                    browserControl.ShowDevTools();
                    break;
                case (int)Keys.F1:
                    // The help URL is the portal base address with "/help" appended.
                    System.Diagnostics.Process.Start(InterfaceDescription.PortalUrl + "/help");
                    break;
                default:
                    break;
            }
            return result;
        }
    }
}
