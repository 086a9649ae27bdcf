/*
 * Base for dialog windows: it centres them on their owner by default and gives callers a blocking
 * call onto the window's dispatcher. Internal code can pick the owner from any element, and the
 * window falls back to the centre of the screen.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace SyreBex.Controls
{
    /// <summary>
    /// 对话框类窗口的基类：默认在所有者窗口居中。主界面统计可见的子窗体时按此类型（及 BaseWindow）计数
    /// </summary>
    public class CommonWindow : Window
    {
        public CommonWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// 在窗口的 UI 线程上同步执行
        /// </summary>
        /// <param name="action">要执行的操作</param>
        public void Invoke(Action action)
        {
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// 以 owner 所在的窗口为所有者（owner 可以是窗口或其中的控件）。该窗口尚未显示过（没有句柄）时不设所有者，
        /// 窗口改为屏幕居中
        /// </summary>
        internal void SetOwner(DependencyObject owner)
        {
            Window window = owner as Window ?? (owner != null ? GetWindow(owner) : null);
            // WPF refuses an owner that is the window itself or has never been shown. A zero
            // handle marks the second case, so both cases fall back to screen centre instead of
            // throwing.
            if (window != null && window != this && new WindowInteropHelper(window).Handle != IntPtr.Zero)
            {
                Owner = window;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}
