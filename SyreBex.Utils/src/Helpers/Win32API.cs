using System;
using System.Runtime.InteropServices;
namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// Win32SDK调用
    /// </summary>
    public class Win32API
	{
		/// <summary>
		/// 获取最后错误代码
		/// </summary>
		/// <returns></returns>
		[DllImport("Kernel32.dll")]
		public static extern UInt32 GetLastError();

		/// <summary>
		/// 创建窗体
		/// </summary>
		/// <param name="dwExStyle"></param>
		/// <param name="lpClassName"></param>
		/// <param name="lpWindowName"></param>
		/// <param name="dwStyle"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="nWidth"></param>
		/// <param name="nHeight"></param>
		/// <param name="hWndParent"></param>
		/// <param name="hMenu"></param>
		/// <param name="hInstance"></param>
		/// <param name="lpParam"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern UInt32 CreateWindowEx(UInt32 dwExStyle, string lpClassName, string lpWindowName, UInt32 dwStyle, Int32 x, Int32 y, Int32 nWidth, Int32 nHeight, UInt32 hWndParent, UInt32 hMenu, UInt32 hInstance, UInt32 lpParam);

		/// <summary>
		/// 销毁窗体
		/// </summary>
		/// <param name="hwnd"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern bool DestroyWindow(UInt32 hwnd);

		/// <summary>
		/// 设置窗体状态
		/// </summary>
		/// <param name="hwnd"></param>
		/// <param name="hWndInsertAfter"></param>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		/// <param name="cx"></param>
		/// <param name="cy"></param>
		/// <param name="uFlags"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern bool SetWindowPos(UInt32 hwnd, Int32 hWndInsertAfter, Int32 X, Int32 Y, Int32 cx, Int32 cy, UInt32 uFlags);

		/// <summary>
		/// 注册窗体
		/// </summary>
		/// <param name="lpWndClass"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern UInt16 RegisterClassW([In]ref WNDCLASS lpWndClass);

		/// <summary>
		/// 获取模块对象
		/// </summary>
		/// <param name="moduleName"></param>
		/// <returns></returns>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr GetModuleHandle(string moduleName);

		/// <summary>
		/// 定义窗口过程（处理消息）
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="uMsg"></param>
		/// <param name="wParam"></param>
		/// <param name="lParam"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern IntPtr DefWindowProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// 获取Stock对象
		/// </summary>
		/// <param name="fnObject"></param>
		/// <returns></returns>
		[DllImport("gdi32.dll")]
		public static extern IntPtr GetStockObject(StockObjects fnObject);

		/// <summary>
		/// Sends the specified message to a window or windows. The SendMessage function calls the window procedure for the specified window and does not return until the window procedure has processed the message.
		/// </summary>
		/// <param name="hWnd">[in] Handle to the window whose window procedure will receive the message. If this parameter is HWND_BROADCAST ((HWND)0xffff), the message is sent to all top-level windows in the system, including disabled or invisible unowned windows, overlapped windows, and pop-up windows; but the message is not sent to child windows.</param>
		/// <param name="Msg">[in] Specifies the message to be sent.</param>
		/// <param name="wParam">[in] Specifies additional message-specific information.</param>
		/// <param name="lParam">[in] Specifies additional message-specific information.</param>
		/// <returns></returns>
		[DllImport("user32.dll", SetLastError = false, CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Retrieves information about the specified window class. The function also retrieves the handle to the module that created the class
		/// </summary>
		/// <param name="hWnd">Handle to the window.</param>
		/// <param name="nIndex">Specifies the class to retrieve.</param>
		[DllImport("user32.dll")]
		[Obsolete("This method will crash on 64-bit operating systems. Use GetClassLongPtr instead")]
		public static extern uint GetClassLong(IntPtr hWnd, int nIndex);

		/// <summary>
		/// Replaces an attribute of the specified window. The function also sets a 32-bit (long) value at a specified offset into the extra window memory.
		/// </summary>
		/// <param name="hWnd">Handle to the window.</param>
		/// <param name="nIndex">Specifies the zero-based offset to the value to be set</param>
		/// <param name="dwNewLong">Specifies the replacement value.</param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		[Obsolete("This method will crash on 64-bit operating systems. Use SetClassLongPtr instead")]
		public static extern uint SetClassLong(HandleRef hWnd, int nIndex, uint dwNewLong);

		/// <summary>
		/// The UpdateWindow function updates the client area of the specified window by sending a WM_PAINT message to the window if the window's update region is not empty. The function sends a WM_PAINT message directly to the window procedure of the specified window, bypassing the application queue. If the update region is empty, no message is sent.
		/// </summary>
		/// <param name="hWnd">[in] A handle to the window to be updated. If this parameter is NULL, all windows owned by the calling thread are updated</param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern bool UpdateWindow(IntPtr hWnd);

		/// <summary>
		/// 改变指定窗口的属性
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="nIndex"></param>
		/// <param name="dwNewLong"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		/// <summary>
		/// 使窗口区域无效以便重绘
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="lpRect"></param>
		/// <param name="bErase"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);

		/// <summary>
		/// 创建实刷
		/// </summary>
		/// <param name="crColor"></param>
		/// <returns></returns>
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateSolidBrush(uint crColor);

		/// <summary>
		/// 加载光标
		/// </summary>
		/// <param name="hInstance"></param>
		/// <param name="lpCursorName"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);

		/// <summary>
		/// 设置背景方式
		/// </summary>
		/// <param name="hdc"></param>
		/// <param name="iBkMode"></param>
		/// <returns></returns>
		[DllImport("gdi32.dll")]
		public static extern int SetBkMode(IntPtr hdc, int iBkMode);

		/// <summary>
		/// 设置设备上下文背景色
		/// </summary>
		/// <param name="hdc"></param>
		/// <param name="unColor"></param>
		/// <returns></returns>
		[DllImport("gdi32.dll ")]
		public static extern uint SetBkColor(IntPtr hdc, uint unColor);

		/// <summary>
		/// 获取指定类名的WNDCLASS对象
		/// </summary>
		/// <param name="hInstance"></param>
		/// <param name="lpClassName"></param>
		/// <param name="lpWndClass"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern bool GetClassInfo(IntPtr hInstance, string lpClassName, out WNDCLASS lpWndClass);

		/// <summary>
		/// Retrieves the current color of the specified display element. 
		/// Display elements are the parts of a window and the display that appear on the system display screen.
		/// </summary>
		/// <param name="nIndex">The display element whose color is being retrieved.</param>
		/// <returns>The function returns the red, green, blue (RGB) color value of the given element</returns>
		[DllImport("user32.dll")]
		public static extern uint GetSysColor(int nIndex);

		/// <summary>
		/// Sets the colors for one or more display elements.
		/// </summary>
		/// <param name="cElements">The number of display elements in the array specified by the lpaElements parameter.</param>
		/// <param name="lpaElements">A pointer to an array of integers that contain the zero-based display-element indicators to be changed. The indicators specify where the function applies the new colors.</param>
		/// <param name="lpaRgbValues">A pointer to an array of COLORREF (rgb) values that contain the red, green, blue (RGB) color values to be assigned to the display elements specified by the lpaElements parameter.</param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern bool SetSysColors(
			int cElements,
			int[] lpaElements,
			int[] lpaRgbValues);



	} //End of class

}

namespace SyreBex.Utils.Helpers.SyreBex.Utils.Helpers
{
	/// <summary>
	/// 接口访问日志辅助类
	/// </summary>
	public class NetLogHelper
	{

		/// <summary>
		/// 获取接口访问、回复信息
		/// </summary>
		/// <param name="url">调用的url</param>
		/// <param name="headers">header</param>
		/// <param name="response">返回</param>
		/// <returns></returns>
		public static string GetInterfaceInfo(string url, System.Collections.Generic.Dictionary<string, string> headers, string response)
		{
			// Builds one log entry as url, then headers, then response, each on a new line. For
			// example, url "a", header k=v and response "r" give "\r\nurl:a\r\nHeaders:
			// k---v\r\nWebResponse:r".
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("\r\nurl:" + url);
			sb.Append("\r\nHeaders:");
			// headers must not be null here, because the foreach throws on a null dictionary. An
			// empty dictionary leaves the "Headers:" line with nothing after it.
			foreach (var item in headers)
			{
				// Each pair is written as a space, the key, "---" and the value, all on the same
				// line. Entries follow the dictionary's enumeration order.
				sb.Append(" " + item.Key + "---" + item.Value);
			}
			// A null response adds nothing after the label, because concatenating null with a
			// string gives the string unchanged.
			sb.Append("\r\nWebResponse:" + response);
			return sb.ToString();
		}
		/// <summary>
		/// 获取接口访问、回复信息
		/// </summary>
		/// <param name="url">调用的url</param>
		/// <param name="headers">header</param>
		/// <param name="response">返回</param>
		/// <returns></returns>
		public static string GetInterfaceInfo(string url, System.Net.WebHeaderCollection headers, string response)
		{
			// Same layout as the dictionary overload, but this overload accepts null headers.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("\r\nurl:" + url);
			// With null headers the whole "Headers:" line is left out, not printed empty. A log
			// reader cannot tell this apart from a missing section.
			if (headers != null)
			{
				sb.Append("\r\nHeaders:");
				// Enumerating a WebHeaderCollection yields the header names as strings, so each
				// item is used as a key for the lookup below.
				foreach (var item in headers)
				{
					// Only the first value of each header is logged. A header sent several times,
					// such as two Set-Cookie lines, shows a single entry here.
					sb.Append(" " + item.ToString() + "---" + headers.GetValues(item.ToString())[0]);
				}
			}
			sb.Append("\r\nWebResponse:" + response);
			return sb.ToString();
		}
	}

}
