/*
 * Wraps the native account SDK's exports behind methods that report every outcome as an
 * OauthErrorType instead of throwing. Each call goes through Call, which maps the native int onto
 * the enum. Call also turns a missing DLL, a missing export or a DLL of the wrong bitness into
 * ERR_NOT_INSTALLED, so callers can test for that one value. Methods that get a string from the
 * SDK copy it out of the native buffer as UTF-16 and hand the buffer straight back to the SDK's
 * ReleaseMemory, so callers only ever hold managed strings. No call order is enforced here.
 */
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;
using System;
using System.Runtime.InteropServices;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// PC管家帐号SDK（HWAccountOauthSdk.dll）的托管封装。
    /// SDK未安装（DLL不存在、入口不存在或位数不符）时各方法返回ERR_NOT_INSTALLED，程序改走网页登录。
    /// </summary>
    public static class HWAccountOauthSdk
    {
        #region Native

        /// <summary>
        /// SDK的DLL名称
        /// </summary>
        public const string DllName = "HWAccountOauthSdk.dll";

        /// <summary>
        /// SDK回调（登录、退出、注销消息）
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void NotifyCallback(MessageType type, string code);

        /// <summary>
        /// The delegate is marshalled to a native function pointer. The SDK can only call it while
        /// the managed delegate is still reachable, so the caller has to keep a reference for as
        /// long as it stays registered.
        /// </summary>
        [DllImport(DllName, EntryPoint = "RegisterNotifyFunction", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeRegisterNotifyFunction(NotifyCallback callback);

        [DllImport(DllName, EntryPoint = "Init", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeInit();

        [DllImport(DllName, EntryPoint = "Uninit", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeUninit();

        /// <summary>
        /// clientId and scopes are marshalled as UTF-16. The code comes back as a pointer to
        /// SDK-owned memory, which TakeString reads and frees.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetAccessCode", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NativeGetAccessCode(string clientId, string scopes, out IntPtr code, int timeout, int reserved1, int reserved2);

        [DllImport(DllName, EntryPoint = "GetDeviceName", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeGetDeviceName(out IntPtr deviceName);

        [DllImport(DllName, EntryPoint = "GetUserId", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeGetUserId(out IntPtr userId);

        /// <summary>
        /// Frees memory the SDK allocated. Only pointers returned by the SDK are passed to it, from
        /// TakeString.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ReleaseMemory", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeReleaseMemory(IntPtr memory);

        [DllImport(DllName, EntryPoint = "LogOutAccount", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeLogOutAccount(int type);

        #endregion

        #region Interface

        /// <summary>
        /// 注册SDK回调
        /// </summary>
        public static OauthErrorType RegisterNotifyFunction(NotifyCallback callback)
        {
            // The lambda defers the P/Invoke into Call, so a failure to load the DLL is raised
            // inside Call's try block, where it is translated.
            return Call(() => NativeRegisterNotifyFunction(callback));
        }

        /// <summary>
        /// 初始化SDK
        /// </summary>
        public static OauthErrorType Init()
        {
            // The method group converts to Func<int>, so the first native call also happens inside
            // Call.
            return Call(NativeInit);
        }

        /// <summary>
        /// 释放SDK
        /// </summary>
        public static OauthErrorType Uninit()
        {
            return Call(NativeUninit);
        }

        /// <summary>
        /// 取授权码
        /// </summary>
        public static OauthErrorType GetAccessCode(string clientId, string scopes, ref string code, int timeout, int reserved1, int reserved2)
        {
            // The string is caught in a local inside the lambda and copied to the ref parameter
            // only afterwards. If anything throws, code ends up null.
            string value = null;
            OauthErrorType result = Call(() =>
            {
                IntPtr pointer;
                int ret = NativeGetAccessCode(clientId, scopes, out pointer, timeout, reserved1, reserved2);
                // The pointer is read whatever ret reports. A null pointer simply gives a null
                // string.
                value = TakeString(pointer);
                return ret;
            });
            code = value;
            return result;
        }

        /// <summary>
        /// 取设备名称
        /// </summary>
        public static OauthErrorType GetDeviceName(ref string deviceName)
        {
            string value = null;
            OauthErrorType result = Call(() =>
            {
                IntPtr pointer;
                int ret = NativeGetDeviceName(out pointer);
                // Same pattern as GetAccessCode: read and free inside Call, then copy the value
                // out.
                value = TakeString(pointer);
                return ret;
            });
            deviceName = value;
            return result;
        }

        /// <summary>
        /// 取PC管家登录的用户ID
        /// </summary>
        public static OauthErrorType GetUserId(ref string userId)
        {
            string value = null;
            OauthErrorType result = Call(() =>
            {
                IntPtr pointer;
                int ret = NativeGetUserId(out pointer);
                // A non-zero ret can still come with a string if the SDK returned one. The caller
                // decides from the result code.
                value = TakeString(pointer);
                return ret;
            });
            userId = value;
            return result;
        }

        /// <summary>
        /// 释放SDK返回的字符串（SDK内存在取值时已释放，这里清空引用）
        /// </summary>
        public static void ReleaseMemory(ref string memory)
        {
            // Only clears the caller's reference and does not call into the SDK. The native buffer
            // was already freed when TakeString read the string.
            memory = null;
        }

        /// <summary>
        /// 注销PC管家帐号
        /// </summary>
        public static OauthErrorType LogOutAccount(LogOutType type)
        {
            // LogOutType is passed to the SDK as its underlying int value.
            return Call(() => NativeLogOutAccount((int)type));
        }

        #endregion

        #region Private

        private static OauthErrorType Call(Func<int> native)
        {
            try
            {
                int ret = native();
                // Any return code with no matching OauthErrorType member becomes ERR_UNKNOW, so
                // callers never see an undefined enum value.
                return Enum.IsDefined(typeof(OauthErrorType), ret) ? (OauthErrorType)ret : OauthErrorType.ERR_UNKNOW;
            }
            catch (DllNotFoundException)
            {
                // These three exceptions mean the SDK can't be used at all: the DLL is absent,
                // lacks the export, or was built for the other process bitness.
                return OauthErrorType.ERR_NOT_INSTALLED;
            }
            catch (EntryPointNotFoundException)
            {
                return OauthErrorType.ERR_NOT_INSTALLED;
            }
            catch (BadImageFormatException)
            {
                return OauthErrorType.ERR_NOT_INSTALLED;
            }
            catch (Exception ex)
            {
                // Any other exception, including one from the SDK call itself or from TakeString,
                // is logged and reported as ERR_UNKNOW.
                LogHelper.WriteErrorLog("[HWAccountOauthSdk]" + ex.Message);
                return OauthErrorType.ERR_UNKNOW;
            }
        }

        private static string TakeString(IntPtr pointer)
        {
            // IntPtr.Zero means the SDK returned no string, so there is nothing to read or free.
            if (pointer == IntPtr.Zero)
            {
                return null;
            }
            // The text is copied up to its terminating null before the buffer is freed. Reading it
            // after ReleaseMemory would touch freed memory, so this order must stay.
            string value = Marshal.PtrToStringUni(pointer);
            NativeReleaseMemory(pointer);
            return value;
        }

        #endregion
    }
}
