/*
 * Delegate for events whose payload is PortalCallPCEventArgs, plus sender.
 */
using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    public delegate void CallFromJSEventHandler(object sender, PortalCallPCEventArgs e);
}
