// Stand-in for EncryptDll.dll (native, Windows): RefreshKey, which encrypts an operation-log
// upload (OperationLogService.PushLog). Same result layout: a pointer to the struct
// { char ChiefKey[100000]; char AesdEncrypt[100000]; } (ANSI, zero-terminated).
// A new AES-128 key and IV per call; AesdEncrypt = Base64(IV || AES-CBC-PKCS7(data)).
// The native DLL wraps the key with the log service's RSA public key, which is built into it and
// not available here: this stand-in puts the key itself, hex-encoded, into ChiefKey.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace NativeStubs
{
    /// <summary>
    /// EncryptDll.dll: RefreshKey.
    /// </summary>
    public static class EncryptDll
    {
        /// <summary>
        /// Length of each text field of the result struct (ByValTStr SizeConst).
        /// </summary>
        public const int FieldLength = 100000;

        private static readonly object locker = new object();
        private static IntPtr buffer = IntPtr.Zero;

        /// <summary>
        /// Encrypts the first length bytes of data with a new key.
        /// </summary>
        /// <returns>pointer to { ChiefKey, AesdEncrypt }, valid until the next call</returns>
        public static IntPtr RefreshKey(byte[] data, int length)
        {
            byte[] plain = new byte[Math.Max(0, Math.Min(length, data.Length))];
            Array.Copy(data, plain, plain.Length);
            string chiefKey;
            string encrypted;
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.GenerateKey();
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] ivAndCipher = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, ivAndCipher, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, ivAndCipher, aes.IV.Length, cipher.Length);
                    encrypted = Convert.ToBase64String(ivAndCipher);
                }
                chiefKey = BitConverter.ToString(aes.Key).Replace("-", string.Empty).ToLowerInvariant();
            }

            lock (locker)
            {
                if (buffer == IntPtr.Zero)
                {
                    buffer = Marshal.AllocHGlobal(FieldLength * 2);
                }
                WriteField(buffer, chiefKey);
                WriteField(IntPtr.Add(buffer, FieldLength), encrypted);
                return buffer;
            }
        }

        private static void WriteField(IntPtr field, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            int count = Math.Min(bytes.Length, FieldLength - 1);
            Marshal.Copy(bytes, 0, field, count);
            Marshal.WriteByte(field, count, 0);
        }
    }
}
