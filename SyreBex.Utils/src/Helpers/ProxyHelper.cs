/*
 * Reads the process's WinINet proxy settings in two calls. The first InternetQueryOption call
 * passes a null buffer and only reports the size needed. The second fills an unmanaged buffer of
 * that size, which is then read back as an InternetProxyInfo.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SyreBex.Utils.Helpers
{
    public class ProxyHelper
    {
        private const uint InternetOptionProxy = 38;
        /// <summary>
        /// The flag is set back to true whenever no proxy address is found. So with results proxy,
        /// proxy, none, proxy, the log line is written on the first and fourth calls only.
        /// </summary>
        static bool firstExcute = true;
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetQueryOption(
            IntPtr hInternet,
            uint dwOption,
            IntPtr lpBuffer,
            ref int lpdwBufferLength);

        public static InternetProxyInfo GetProxyInformation()
        {
            var lpdwBufferLength = 0;
            InternetQueryOption(IntPtr.Zero, InternetOptionProxy, IntPtr.Zero, ref lpdwBufferLength);

            var pInfo = IntPtr.Zero;
            try
            {
                pInfo = Marshal.AllocHGlobal(lpdwBufferLength);
                if (InternetQueryOption(IntPtr.Zero, InternetOptionProxy, pInfo, ref lpdwBufferLength))
                {
                    var info = (InternetProxyInfo)Marshal.PtrToStructure(pInfo, typeof(InternetProxyInfo));
                    if (!string.IsNullOrEmpty(info.ProxyAddress))
                    {
                        if (firstExcute)
                        {
                            LogHelper.WriteNetLog("Connect By Proxy Address");
                            firstExcute = false;
                        }
                    }
                    else
                    {
                        firstExcute = true;
                    }
                    return info;
                }
                // The parameterless Win32Exception takes the last Win32 error, which SetLastError
                // = true on the import keeps available. The finally block frees the buffer on this
                // path and on the return path.
                throw new Win32Exception();
            }
            finally
            {
                if (pInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pInfo);
                }
            }
        }
    }
}
