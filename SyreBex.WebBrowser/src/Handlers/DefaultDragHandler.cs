/*
 * Drag handler that returns true from OnDragEnter for every drag. In CefSharp that cancels the
 * drag, so nothing can be dropped onto the page. Changes to draggable regions are ignored.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using CefSharp;
using CefSharp.Enums;
using System.Collections.Generic;

namespace SyreBex.WebBrowser.Handlers
{
    public class DefaultDragHandler : IDragHandler
    {

        public bool OnDragEnter(IWebBrowser browserControl, IBrowser browser, IDragData dragData, DragOperationsMask mask)
        {
            return true;
        }

        public void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IList<DraggableRegion> regions)
        {
        }
    }
}
