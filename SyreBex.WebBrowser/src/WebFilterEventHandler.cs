/*
 * Delegate for events carrying WebFilterEventArgs, plus sender.
 */
using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    public delegate void WebFilterEventHandler(object sender, WebFilterEventArgs e);
}
