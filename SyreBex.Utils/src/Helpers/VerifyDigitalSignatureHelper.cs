/*
 * Checks a file's Authenticode signature through WinVerifyTrust. VerifyDigitalSignature builds the
 * file-info and trust-data structures in unmanaged memory and calls the API with the generic
 * verify action. It returns true only when the API returns 0. Other results and exceptions,
 * including a missing wintrust.dll, give false and are logged unless writeLog is false.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 文件数字签名校验（WinVerifyTrust）；不是Windows或校验出错时视为不可信
    /// </summary>
    public class VerifyDigitalSignatureHelper
    {
        #region WinVerifyTrust

        /// <summary>
        /// WINTRUST_ACTION_GENERIC_VERIFY_V2, the action that verifies a file with the Authenticode
        /// policy provider.
        /// </summary>
        private static readonly Guid ActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// Mirrors WINTRUST_FILE_INFO field by field; sequential layout keeps the native order.
        /// hFile and pgKnownSubject stay zero, so the file is opened by path.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustFileInfo
        {
            public uint cbStruct;
            public IntPtr pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Mirrors WINTRUST_DATA. Fields left at zero mean no revocation check, no state action,
        /// and so no state handle that would need closing.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        /// <summary>
        /// The GUID is marshalled as a pointer to the structure, as the native signature expects.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

        #endregion

        /// <summary>
        /// 文件签名是否有效；writeLog为false时不记录失败原因
        /// </summary>
        public static bool VerifyDigitalSignature(string path, bool writeLog = true)
        {
            // The path is copied to unmanaged UTF-16 memory because WinTrustFileInfo holds only a
            // pointer to it.
            IntPtr filePath = Marshal.StringToHGlobalUni(path);
            // Holds the native copy of WinTrustFileInfo that WinTrustData.pFile points to.
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            try
            {
                // cbStruct must hold the structure size the API receives.
                var fileInfo = new WinTrustFileInfo { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = filePath };
                // fDeleteOld is false because the block is freshly allocated and holds no old
                // structure.
                Marshal.StructureToPtr(fileInfo, pFile, false);
                // Trust data with no UI and the file choice; the union pointer refers to the file
                // info written above.
                var data = new WinTrustData
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData)),
                    dwUIChoice = 2,      // WTD_UI_NONE
                    dwUnionChoice = 1,   // WTD_CHOICE_FILE
                    pFile = pFile
                };
                // A null window handle is passed, and no UI is shown.
                int result = WinVerifyTrust(IntPtr.Zero, ActionGenericVerifyV2, ref data);
                if (result != 0 && writeLog)
                {
                    LogHelper.WriteErrorLog("[VerifyDigitalSignature]" + path + " result:" + result);
                }
                // 0 means the signature is present and trusted; any other code is a trust failure.
                return result == 0;
            }
            catch (Exception ex)
            {
                if (writeLog)
                {
                    LogHelper.WriteErrorLog("[VerifyDigitalSignature]" + path + " " + ex.Message);
                }
                return false;
            }
            finally
            {
                // Both blocks are freed on every path and are no longer used after the call
                // returns.
                Marshal.FreeHGlobal(pFile);
                Marshal.FreeHGlobal(filePath);
            }
        }
    }
}
