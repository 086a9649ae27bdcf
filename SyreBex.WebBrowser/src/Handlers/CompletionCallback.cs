/*
 * Adapts CefSharp's completion callback to a delegate: OnComplete invokes HasComplete when set,
 * and Dispose does nothing.
 */
using CefSharp;
using System;

namespace SyreBex.WebBrowser.Handlers
{
    public class CompletionCallback : ICompletionCallback
    {
        public Action HasComplete;
        public bool IsDisposed { get; set; }

        public void Dispose()
        {
        }

        public void OnComplete()
        {
            HasComplete?.Invoke();
            
        }
    }
}
