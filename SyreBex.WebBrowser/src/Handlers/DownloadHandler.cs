/*
 * Accepts each download at its suggested path with the save dialog enabled, then raises
 * BeginCompleted. On each update a download whose target path is still empty is paused, and its Id
 * is recorded while it is in progress; once a path appears it is resumed. Completion raises
 * HasCompleted with the final path. Failed(false) reports a cancellation, and Failed(true) reports
 * a download that has no path and is no longer in progress.
 */
using SyreBex.Common.EventParameter;
using SyreBex.Common.Enum;
using SyreBex.Global;
using CefSharp;
using CefSharp.Enums;
using System;
using System.Collections.Generic;
using SyreBex.Utils.Helpers;

namespace SyreBex.WebBrowser.Handlers
{
    public class DownloadHandler : IDownloadHandler
    {
        public event Action BeginCompleted;

        public event Action<string> HasCompleted;
        public event Action<bool> Failed;

        /// <summary>
        /// Ids of downloads paused for lack of a path. Each Id is listed once and removed when
        /// resumed, so a download is resumed once per pause.
        /// </summary>
        private List<int> waitDown = new List<int>();
        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            if (!callback.IsDisposed)
            {
                // The second argument is showDialog, so the user is asked where to save.
                callback.Continue(downloadItem.FullPath, true);
                BeginCompleted?.Invoke();
            }

        }
        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            if (callback.IsDisposed)
                return;
            if (downloadItem.IsCancelled)
            {
                callback.Cancel();
                Failed?.Invoke(false);
            }
            if (downloadItem.FullPath == "" && !callback.IsDisposed)
            {
                if (!downloadItem.IsInProgress)
                {
                    Failed?.Invoke(true);
                    return;
                }
                else
                {

                    if (!waitDown.Contains(downloadItem.Id))
                        waitDown.Add(downloadItem.Id);


                }
                callback.Pause();
                return;
            }
            else if (waitDown.Contains(downloadItem.Id) && !callback.IsDisposed)
            {
                waitDown.Remove(downloadItem.Id);
                callback.Resume();
            }
            if (downloadItem.IsComplete)
            {
                HasCompleted?.Invoke(downloadItem.FullPath);
            }
        }
    }
}
