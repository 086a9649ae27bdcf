/*
 * Hooks the owner window's message procedure and raises ResizeEnd, with the owner as sender, when
 * WM_EXITSIZEMOVE arrives after the user finishes moving or resizing it. The window must already
 * have a handle when constructed, and the message is marked handled.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace SyreBex.Gallery
{
    public class WPFWindowExtension
    {
        private const int WM_EXITSIZEMOVE = 0x0232;
        private readonly Window _owner;
        public EventHandler ResizeEnd;

        public WPFWindowExtension(Window owner)
        {
            _owner = owner;
            var hwnd = (new WindowInteropHelper(owner)).Handle;
            HwndSource.FromHwnd(hwnd).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_EXITSIZEMOVE)
            {
                if (ResizeEnd != null)
                {
                    ResizeEnd(_owner, null);
                }

                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
