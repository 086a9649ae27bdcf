/*
 * Delegate for events carrying WebDrapOverEventArgs, plus sender.
 */
using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    public delegate void WebDragOverEventHandler(object sender, WebDrapOverEventArgs e);
}
