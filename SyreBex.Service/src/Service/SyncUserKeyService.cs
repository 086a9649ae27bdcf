/*
 * Fetches the user's sync keys from the server and stores them, decrypted, in the shared user
 * info. InitSyncUserKey gets a public key and key version, creates a random temporary AES key, and
 * passes both to the native GetTempAesKey to get the tempKey value sent with the key-list request.
 * It then decrypts each returned key of type 1 or 3 with the same temporary key through
 * AES_GCM_Decrypt. After a failed step it logs and returns, leaving the keys unset so that a later
 * call can try again.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
namespace SyreBex.Service
{
    public class SyncUserKeyService
    {
        /// <summary>
        /// Each native export returns a pointer to a string that the caller reads with
        /// Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport("TempAesKey.dll", EntryPoint = "GetTempAesKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetTempAesKey(byte[] data, byte[] randomByte);

        [DllImport("TempAesKey.dll", EntryPoint = "AES_GCM_Encrypt", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AES_GCM_Encrypt(byte[] data, byte[] randomByte,
                                   int dataLength, int keyLength);


        [DllImport("TempAesKey.dll", EntryPoint = "AES_GCM_Decrypt", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AES_GCM_Decrypt(byte[] data, byte[] randomByte,
                                   int dataLength, int keyLength);

        /// <summary>
        /// Evaluated once when the type loads, and used by every native call below to pick its
        /// target.
        /// </summary>
        private static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        [HandleProcessCorruptedStateExceptions]
        public static void InitSyncUserKey()
        {
            #region InitSyncUserKey

            //首先是否有同步密钥
            if (ShareData.UserInfo.G_SyncUserKey != null)
            {
                // An existing key ends the method, so the requests run only while G_SyncUserKey is
                // null.
                LogHelper.WriteErrorLog("Get G_SyncUserKey !=null !");
                return;
            }
            string publicKey;
            string version;
            // Only a null response counts as failure; the publicKey and version fields are used as
            // returned.
            var getPublickeyResponse = PCInterfaceFactory.Instance.HttpRequest<GetPublickeyResponseModel>(DriveRequestType.GetSyncUserkey, null, "Get", null, null, null);
            if (getPublickeyResponse != null)
            {
                publicKey = getPublickeyResponse.publicKey;
                version = getPublickeyResponse.version;

            }
            else
            {
                LogHelper.WriteErrorLog("Get publicKey Error!");
                BiLogManager.Instance.OperateLog(UpLogType.CLOUD_SYNCUSERSKEY, new Dictionary<string, object> { { "Get publicKey", "getPublickeyResponse is null!" } });
                return;

            }
            // r is both an input to GetTempAesKey and the key that later decrypts every returned
            // entry, so the same array must serve the whole call.
            byte[] r = AESCBCUtils.CreateSecretKey(); //临时AES密钥
            var userRandomToBase64 = Convert.ToBase64String(r);
            // TempAesKey.dll is Windows-only: elsewhere its stand-in (stubs/NativeStubs) takes the calls.
            var tempAesKey = Marshal.PtrToStringAnsi(OnWindows ? GetTempAesKey(Encoding.Default.GetBytes(publicKey), r) : NativeStubs.TempAesKey.GetTempAesKey(Encoding.Default.GetBytes(publicKey), r));
            if (string.IsNullOrEmpty(tempAesKey))
            {
                LogHelper.WriteErrorLog("Get tempAesKey Error!");
                BiLogManager.Instance.OperateLog(UpLogType.CLOUD_SYNCUSERSKEY, new Dictionary<string, object> { { "Get tempAesKey", "tempAesKey is null!" } });
                return;
            }
            var userKeysInfo = PCInterfaceFactory.Instance.HttpRequest<UserKeysInfoModel>(DriveRequestType.GetKeyList, null, "Get", null, null,
                SetGetKeyListUrl(1, tempAesKey, version));
            // A null response, a null key list or an empty list is a failure. Otherwise the whole
            // response is kept on the user info even when it holds no type 1 or type 3 entry.
            if (userKeysInfo != null && userKeysInfo.keys != null && userKeysInfo.keys.Count() > 0)
            {
                ShareData.UserInfo.UserKeysInfo = userKeysInfo;
                foreach (var item in userKeysInfo.keys)
                {
                    // The encrypted key is Base64, and its decoded length and r's length are
                    // passed because the native side takes raw buffers. If several entries have
                    // type 1, the last one wins.
                    if (item.keyType == 1)
                    {
                        var plainText = OnWindows ? AES_GCM_Decrypt(Convert.FromBase64String(item.encryptedKey), r, Convert.FromBase64String(item.encryptedKey).Length, r.Length) : NativeStubs.TempAesKey.AES_GCM_Decrypt(Convert.FromBase64String(item.encryptedKey), r, Convert.FromBase64String(item.encryptedKey).Length, r.Length);
                        var data = Marshal.PtrToStringAnsi(plainText);
                        // The decrypted text is hex, and strToToHexByte turns it into the key
                        // bytes.
                        ShareData.UserInfo.G_SyncUserKey = AESCBCUtils.strToToHexByte(data);
                        // The user key's hex text is also the HMAC key the drive upload derives
                        // each file's key and IV from.
                        ShareData.UserInfo.G_HMAC_MK1_KEY = data;
                    }
                    // Type 3 is decrypted the same way and stored separately; all other key types
                    // are ignored.
                    if (item.keyType == 3)
                    {
                        var plainText = OnWindows ? AES_GCM_Decrypt(Convert.FromBase64String(item.encryptedKey), r, Convert.FromBase64String(item.encryptedKey).Length, r.Length) : NativeStubs.TempAesKey.AES_GCM_Decrypt(Convert.FromBase64String(item.encryptedKey), r, Convert.FromBase64String(item.encryptedKey).Length, r.Length);
                        var data = Marshal.PtrToStringAnsi(plainText);
                        ShareData.UserInfo.G_SyncUserKey_Sefek = AESCBCUtils.strToToHexByte(data);
                    }
                }

            }
            else
            {
                LogHelper.WriteErrorLog("Get UserKeysInfo Error!");
                BiLogManager.Instance.OperateLog(UpLogType.CLOUD_SYNCUSERSKEY, new Dictionary<string, object> { { "Get UserKeysInfo", "UserKeysInfo is null!" } });
                return;
            }
            #endregion
        }

        /// <summary>
        /// Builds the relative key-list path with tempAesKey and version appended as given. For
        /// example, with tempAesKey abc and version 2 the result is
        /// /common/v1/keys?clientTrustMode=1&amp;dataType=syncDrive&amp;keyEncType=AES_128&amp;tempKeyEncType=ECDH&amp;tempKey=abc&amp;keyVersion=2.
        /// </summary>
        private static string SetGetKeyListUrl(int v, string tempAesKey, string version)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("/common/v1/keys");
            stringBuilder.Append("?clientTrustMode=1");
            stringBuilder.Append("&dataType=syncDrive&keyEncType=AES_128&tempKeyEncType=ECDH");
            stringBuilder.Append("&tempKey=");
            stringBuilder.Append(tempAesKey);
            stringBuilder.Append("&keyVersion=");
            stringBuilder.Append(version);
            return stringBuilder.ToString();
        }
    }
}
