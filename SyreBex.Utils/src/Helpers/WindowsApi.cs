using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32.SafeHandles;

namespace SyreBex.Utils.Helpers
{
    #region 所用结构定义

    /// <summary>
    /// Values are single bits, so styles combine with bitwise OR; keep new members as distinct
    /// powers of two.
    /// </summary>
    [System.Serializable, Flags]
    public enum ClassStyles : uint
    {
        ByteAlignClient = 0x1000,
        ByteAlignWindow = 0x2000,
        ClassDC = 0x40,
        DoubleClicks = 8,
        DropShadow = 0x20000,
        GlobalClass = 0x4000,
        HorizontalRedraw = 2,
        NoClose = 0x200,
        OwnDC = 0x20,
        ParentDC = 0x80,
        SaveBits = 0x800,
        VerticalRedraw = 1
    }

    /// <summary>
    /// 窗口过程（WNDCLASS.lpfnWndProc）
    /// </summary>
    public delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// gdi32 GetStockObject 的对象编号
    /// </summary>
    public enum StockObjects
    {
        WHITE_BRUSH = 0
    }

    /// <summary>
    /// windows定义结构体
    /// </summary>
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential,CharSet = CharSet.Auto)]
    public struct WNDCLASS
    {
        public Helpers.ClassStyles style;
        /// <summary>
        /// Marshalled as a native function pointer; the delegate instance must stay referenced
        /// while the class is registered, or the callback can be collected.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public Helpers.WndProc lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public IntPtr hInstance;
        public IntPtr hIcon;
        public IntPtr hCursor;
        public IntPtr hbrBackground;
        /// <summary>
        /// LPTStr follows CharSet.Auto, so the string width matches the A or W variant of the API
        /// being called.
        /// </summary>
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpszMenuName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpszClassName;
    }
    #endregion

    #region tls1.3新增枚举及数据结构
    /// <summary>
    /// 链构建标志
    /// </summary>
    public enum RevocationCheckFlags
    {
        /// <summary>
        /// None is zero, so a default-initialized value means no revocation checking.
        /// </summary>
        None,
        WholeChain
    }
    public static class PosFlags
    {
        /// <summary>
        /// If SWP_NOMOVE is specified, the X and Y parameters are ignored.If SWP_NOMOVE cleared, X and Y parameters are used.
        /// </summary>
        public const uint SWP_NOMOVE = 2;

    }

    /// <summary>
    /// SetWindowPos方法参数hWndInsertAfter值
    /// </summary>
    public static class WindowPos
    {
        ///// <summary>
        ///// 将窗口置于任何非顶层窗口之上(即在所有非顶层窗口之后，顶层窗口之前)
        ///// </summary>
        public const int HWND_NOTOPMOST = -2;
        ///// <summary>
        ///// If the SWP_SHOWWINDOW flag is specified, the window is made visible.
        ///// </summary>
        public const uint SWP_SHOWWINDOW = 0x0040;
        ///// <summary>
        ///// Places the window above all non-topmost windows. The window maintains its topmost position even when it is deactivated.
        ///// </summary>
        public const int HWND_TOPMOST = -1;
        ///// <summary>
        ///// Places the window below all other windows.
        ///// </summary>
        public const int HWND_BOTTOM = 1;

        /// <summary>
        /// Places the window at the top of the Z order.
        /// </summary>
        public const int HWND_Top = 0;
    }

    /// <summary>
    /// UI上下文
    /// </summary>
    public enum UIContext
    {
        Execute,
        Install
    }
    /// <summary>
    /// UI显示方式
    /// </summary>
    public enum UiChoice
    {
        /// <summary>
        /// Values start at 1, so a zero-initialized field holds no defined choice.
        /// </summary>
        All = 1,
        NoUI = 2,
        NoBad = 3,
        NoGood =4
    }

    /// <summary>
    /// winverifytrust API联合类型
    /// </summary>
    public enum UnionChoice
    {
        /// <summary>
        /// File is 1 and the remaining members count up from it, so Catalog is 2 and Cert is 5.
        /// </summary>
        File=1,
        Catalog,
        Blob,
        Signer,
        Cert
    }

    /// <summary>
    /// Only zero means success; callers should treat any nonzero value as not verified.
    /// </summary>
    public enum VerifySignature
    {
        /// <summary>
        /// Indicates a signature has been found and it has been verified as a trusted file signature. 
        /// This result indicates that a signature is correct and can be verified.
        /// </summary>
        VerifySucceedD = 0,
        /// <summary>
        /// Indicates a signature has been found, but it is not formatted correctly, has a bad digest, a disable usage extension, has been revoked, or was not issued by a trusted publisher. 
        /// This result indicates that an unsigned file or a bad signature should be rejected.
        /// </summary>
        VerifyFailed = 1,
        // Trust verification with respect to spec abstract shows that "File is signed correctly, but revocation could not be checked." 
        // However, we determine that HRESULT is as TRUST_E_SUBJECT_NOT_TRUSTED which will treat file signature as invalid. 
        // So keep the return value 2 as CERT_E_REVOCATION_FAILURE only as placeholder and it will not be used in any case.
        /// <summary>
        /// Not sure about the indicates.
        /// The verification determined that the subject is not trusted for the specified action
        /// </summary>
        VerifyUnClear = 2
    }

    /// <summary>
    /// Chooses which native allocator is used; memory must be freed with the matching method.
    /// </summary>
    public enum AllocMethod
    {
        /// <summary>
        /// 最小粒度的内存分配
        /// </summary>
        HGlobal,
        CoTaskMem
    }

    /// <summary>
    /// 状态机操作
    /// </summary>
    public enum StateAction
    {
        Ignore, // Rever or catalog
        Verify, // verify, w/ auto cache
        Close, // close, done with verify
        AutoCache, // verify, cache until WTD_CACHE_ONLY_URL_RETRIEVAL
        AutoCacheFlush // verify, cache, use the cache, then flush the cache
    }
    /// <summary>
    /// Unicode charset makes both strings marshal as wide strings; field order must match the
    /// native proxy info layout.
    /// </summary>
    [StructLayout(
        LayoutKind.Sequential,
        CharSet = CharSet.Unicode)]
    public struct InternetProxyInfo
    {
        public InternetOpenType AccessType;
        public string ProxyAddress;
        public string ProxyBypass;
    }

    public enum InternetOpenType
    {
        /// <summary>
        /// Value 2 is not defined here; Proxy is 3.
        /// </summary>
        PreConfig = 0,
        Direct = 1,
        Proxy = 3,
        PreConfigWithNoAutoProxy = 4
    }
    #endregion
}
