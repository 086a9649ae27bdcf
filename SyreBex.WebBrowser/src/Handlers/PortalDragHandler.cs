using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using CefSharp;
using CefSharp.Enums;
using System;
using System.Collections.Generic;

namespace SyreBex.WebBrowser.Handlers
{
    /// <summary>
    /// Drag behaviour depends on the shared current page type.
    /// </summary>
    public class PortalDragHandler : IDragHandler
    {

        public event Action<IList<string>> WebDragOver;

        public bool OnDragEnter(IWebBrowser browserControl, IBrowser browser, IDragData dragData, DragOperationsMask mask)
        {
            // On upload pages a drag that carries no files returns false, which lets the page
            // handle it; dragged files go to the client for upload and the page does not get them.
            if(PageType.UpLoad.Equals(ShareData.CurrentPageType)|| PageType.UpLoadandDown.Equals(ShareData.CurrentPageType))
            {
                if (dragData.FileNames.Count == 0)
                {

                    return false;
                }
                WebDragOver?.Invoke(dragData.FileNames);
            }

            else if(PageType.UploadTendence.Equals(ShareData.CurrentPageType))
            {
                // The file list is stored for the client to use, and false lets the drop through
                // to the page.
                ShareData.dragData = dragData.FileNames;
                return false;
            }
            // Any other page type cancels the drag.
            return true;
        }

        public void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IList<DraggableRegion> regions)
        {
        }
    }
}
