/*
 * Delegate for events carrying NavigateToWindowEventArgs, plus sender.
 */
using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    public delegate void NavigateToWindowEventHandler(object sender, NavigateToWindowEventArgs e);
}
