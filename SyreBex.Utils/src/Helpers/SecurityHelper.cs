/*
 * Wraps Windows data protection. Protect and Unprotect use DPAPI in machine scope, so any process
 * on the same machine can reverse the result. ProtectMemory and UnprotectMemory encrypt a buffer
 * in place that only the current process can decrypt. All four methods log exceptions instead of
 * throwing them.
 */
using System;
using System.Security.Cryptography;

namespace SyreBex.Utils.Helpers
{
    public class SecurityHelper
    {
        public static byte[] Protect(byte[] data)
        {
            try
            {
                // Null or empty input and any failure both return an empty array, so a caller
                // cannot tell a failed call from empty data.
                if (data != null && data.Length >= 1)
                {
                    return ProtectedData.Protect(data, null, DataProtectionScope.LocalMachine);

                }
                return new byte[] { };
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[SecurityHelper.Protect" + ex.GetType() + "]:" + ex.Message);
                return new byte[] { };
            }
        }

        public static byte[] Unprotect(byte[] data)
        {
            try
            {
                if (data != null && data.Length >= 1)
                {
                    return System.Security.Cryptography.ProtectedData.Unprotect(
                        data,
                        null,
                        DataProtectionScope.LocalMachine);
                }
                return new byte[] { };
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[SecurityHelper.Protect " + ex.GetType() + "]:" + ex.Message);
                return new byte[] { };
            }
        }

        public static void ProtectMemory(byte[] data)
        {
            try

            {
                // Protection works in place and needs a length that is a multiple of 16 bytes.
                // Otherwise the exception is logged and the buffer is left unchanged.
                ProtectedMemory.Protect(data, MemoryProtectionScope.SameProcess);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[SecurityHelper.ProtectMemory " + ex.GetType() + "]:" + ex.Message);
            }
        }

        public static void UnprotectMemory(byte[] data)
        {
            try

            {
                ProtectedMemory.Unprotect(data, MemoryProtectionScope.SameProcess);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[SecurityHelper.UnprotectMemory " + ex.GetType() + "]:" + ex.Message);
            }
        }
    }
}
