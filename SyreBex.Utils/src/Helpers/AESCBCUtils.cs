/*
 * Static helpers for AES in CBC mode on byte arrays and strings, plus hex and code-page
 * conversions. The encrypt and decrypt methods come in pairs. EncryptStringNoHead pairs with
 * DecryptString through Base64 and Encoding.Default, EncryptNoHead with Decrypt,
 * AES_CBC_256_Encrypt with AES_CBC_256_Decrypt, and EncryptPush, which writes the IV in front of
 * the ciphertext, with DecryptPush, which takes the IV as a separate argument. No state is shared
 * between calls, since each call builds its own cipher object from the key and IV passed in. Only
 * EncryptNoHead and EncryptPush check the key length themselves; the others leave an illegal key
 * or IV to the cipher's setters, which throw.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    public class AESCBCUtils
    {
        /// <summary>
        /// Key length in bytes (128 bits) that CreateSecretKey produces and that EncryptNoHead and
        /// EncryptPush require.
        /// </summary>
        public const int AES_128_KEY_LEN = 16;
        /// <summary>
        /// IV length in bytes, equal to the 128-bit AES block size that CBC uses for its IV.
        /// </summary>
        public const int AES_128_IV_LEN = 16;

        /// <summary>
        /// Returns 16 fresh bytes from the cryptographic random number generator, the only key
        /// length EncryptNoHead and EncryptPush accept.
        /// </summary>
        public static byte[] CreateSecretKey()
        {
            byte[] key = new byte[AES_128_KEY_LEN];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(key);
            return key;
        }

        public static string EncryptStringNoHead(string inputdata, byte[] skey, byte[] iv)
        {
            // Null or empty input is handed back unchanged rather than encrypted, and
            // DecryptString does the same, so empty values pass through in both directions.
            if (string.IsNullOrEmpty(inputdata))
            {
                return inputdata;
            }

            // Text becomes bytes through the default code page, which DecryptString uses again to
            // decode. A key that fails the length check makes EncryptNoHead return null, and
            // ToBase64String then throws ArgumentNullException.
            return Convert.ToBase64String(EncryptNoHead(Encoding.Default.GetBytes(inputdata), skey, iv));
        }

        public static byte[] EncryptNoHead(byte[] toEncryptData, byte[] skey, byte[] iv)
        {
            // A key of any length other than 16 bytes is logged and answered with null instead of
            // an exception, so callers must check the result for null.
            if (skey.Length != AES_128_KEY_LEN)
            {
                LogHelper.WriteErrorLog("[AESCBCUtils] key length is illegal");
                return null;
            }
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = skey;
            // The IV must be 16 bytes, the default RijndaelManaged block size, or the setter
            // throws. It is not stored in the output, so decryption needs the same IV passed in
            // again.
            rijndaelManaged.IV = iv;
            rijndaelManaged.Mode = CipherMode.CBC;
            // PKCS7 always adds 1 to 16 bytes, so the output is the input rounded up to the next
            // multiple of 16: 5 bytes give 16, and exactly 16 bytes give 32.
            rijndaelManaged.Padding = PaddingMode.PKCS7;

            ICryptoTransform ict = rijndaelManaged.CreateEncryptor();
            return ict.TransformFinalBlock(toEncryptData, 0, toEncryptData.Length);
        }

        /// <summary>
        /// AES CBC 256 加密
        /// </summary>
        /// <param name="encryptStr"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static byte[] AES_CBC_256_Encrypt(byte[] encryptStr, byte[] key, byte[] iv)
        {
            // There is no length check here. Assigning Key replaces the KeySize of 256 with the
            // key's own length, which must be 16, 24 or 32 bytes, or the setter throws.
            AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider();
            aesAlg.BlockSize = 128;
            aesAlg.KeySize = 256;
            aesAlg.Key = key;
            aesAlg.IV = iv;
            aesAlg.Padding = PaddingMode.PKCS7;
            aesAlg.Mode = CipherMode.CBC;

            // The transform is built from the key and IV just assigned and is disposed after use.
            // The output follows the same PKCS7 rounding as EncryptNoHead.
            ICryptoTransform ict = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
            byte[] encryptor = ict.TransformFinalBlock(encryptStr, 0, encryptStr.Length);
            ict.Dispose();
            return encryptor;
        }

        /// <summary>
        /// Reverses AES_CBC_256_Encrypt with the same key and IV. Input that is not a whole number
        /// of 16-byte blocks throws, and a wrong key or IV usually surfaces as a
        /// CryptographicException when the padding is checked.
        /// </summary>
        public static byte[] AES_CBC_256_Decrypt(byte[] decryptStr, byte[] key, byte[] iv)
        {
            AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider();
            aesAlg.BlockSize = 128;
            aesAlg.KeySize = 256;
            aesAlg.Key = key;
            aesAlg.IV = iv;
            aesAlg.Padding = PaddingMode.PKCS7;
            aesAlg.Mode = CipherMode.CBC;

            ICryptoTransform ict = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
            byte[] decryptbtyes = ict.TransformFinalBlock(decryptStr, 0, decryptStr.Length);

            ict.Dispose();
            return decryptbtyes;
        }

        /// <summary>
        /// Null or empty arguments raise ArgumentNullException. The decrypted bytes are returned
        /// as they are, so binary plaintext round-trips.
        /// </summary>
        public static byte[] DecryptBytesFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
            {
                throw new ArgumentNullException("cipherText");
            }
            if (Key == null || Key.Length == 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (IV == null || IV.Length == 0)
            {
                throw new ArgumentNullException("IV");
            }
            // Declare the array used to hold the decrypted bytes.
            byte[] plaintext = null;

            // Create an RijndaelManaged object
            // with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                // RijndaelManaged defaults to a 128-bit block, CBC mode and PKCS7 padding, so this
                // reads the output of EncryptNoHead and the other PKCS7 encryptors here.
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    // Reading through the CryptoStream decrypts block by block and strips the
                    // padding when the last block is read, so the copy below receives only
                    // plaintext bytes.
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {

                        using (MemoryStream msPlain = new MemoryStream())
                        {

                            // Read the decrypted bytes from the decrypting stream
                            // and place them in an array.
                            csDecrypt.CopyTo(msPlain);
                            plaintext = msPlain.ToArray();
                        }
                    }
                }

            }

            return plaintext;
        }

        /// <summary>
        /// AES128解密数据
        /// </summary>
        /// <param name="inputdata"></param>
        /// <param name="skey"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] inputdata, byte[] skey, byte[] iv)
        {
            // Reverses EncryptNoHead with the same CBC and PKCS7 settings. There is no key length
            // check, so an illegal key or IV makes the setters throw.
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = skey;
            rijndaelManaged.IV = iv;
            rijndaelManaged.Mode = CipherMode.CBC;
            rijndaelManaged.Padding = PaddingMode.PKCS7;

            ICryptoTransform ict = rijndaelManaged.CreateDecryptor();
            byte[] outputdata = ict.TransformFinalBlock(inputdata, 0, inputdata.Length);
            return outputdata;
        }

        /// <summary>
        /// AES128解密字符串
        /// </summary>
        /// <param name="inputdata"></param>
        /// <param name="skey"></param>
        /// <param name="iv"></param>
        public static string DecryptString(string inputdata, byte[] skey, byte[] iv)
        {
            // Null or empty input is returned as is, the same pass-through that
            // EncryptStringNoHead applies.
            if (string.IsNullOrEmpty(inputdata))
            {
                return inputdata;
            }

            // The input must be valid Base64. The plaintext is decoded with Default, the code
            // page EncryptStringNoHead encodes with, so text round-trips between the two.
            byte[] outputdata = Decrypt(Convert.FromBase64String(inputdata), skey, iv);
            return Encoding.Default.GetString(outputdata);
        }

        /// <summary>
        /// 十六进制字符串转换成字节
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] strToToHexByte(string hexString)
        {
            // Spaces are removed first, so "0A 1B" becomes "0A1B" and parses to {0x0A, 0x1B}. Each
            // pair is read in base 16, and any character outside the hex digits makes
            // Convert.ToByte throw a FormatException.
            hexString = hexString.Replace(" ", "");
            // An odd length gets a space appended so that the last digit still lands in a pair
            // instead of being dropped by the division by 2.
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        public static byte[] HexToString(string Str)
        {
            // Parses pairs of hex digits into bytes without stripping spaces. For an odd length,
            // the division by 2 drops the last character, so "ABC" gives {0xAB}.
            byte[] bytes = new byte[Str.Length / 2];
            for (int i = 0; i < (Str.Length / 2); i++)
            //   为 string 类型,所以用两个字符一合并的方法进行转换 
            {
                int tmpint = Convert.ToInt32(Str.Substring(i * 2, 2), 16);
                bytes[i] = (Byte)tmpint;
            }
            return bytes;
        }

        public static string StrToHex(string mStr)
        {
            // Encodes with the default code page and writes each byte as two uppercase hex digits
            // with the dashes removed. "AB" becomes "4142" where that code page keeps ASCII as is,
            // and HexToString turns such output back into the same bytes.
            return BitConverter.ToString(Encoding.Default.GetBytes(mStr)).Replace("-", "");
        }

        /// <summary>
        /// AES128加密数据
        /// </summary>
        /// <param name="inputdata"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public static byte[] EncryptPush(byte[] inputdata, byte[] sKey)
        {
            return EncryptPush(inputdata, sKey, null);
        }
        /// <summary>
        /// AES128加密数据
        /// </summary>
        /// <param name="toEncryptData"></param>
        /// <param name="skey"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static byte[] EncryptPush(byte[] toEncryptData, byte[] skey, byte[] iv)
        {
            // Same 16-byte rule as EncryptNoHead: any other length is logged and null is returned.
            if (skey.Length != AES_128_KEY_LEN)
            {
                LogHelper.WriteErrorLog("[Push] AESCBCUtils key length is illegal");
                return null;
            }
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = skey;
            rijndaelManaged.IV = iv;
            rijndaelManaged.Mode = CipherMode.CBC;
            rijndaelManaged.Padding = PaddingMode.PKCS7;

            ICryptoTransform ict = rijndaelManaged.CreateEncryptor();
            byte[] outputdata = ict.TransformFinalBlock(toEncryptData, 0, toEncryptData.Length);
            if (iv == null)
            {
                return outputdata;
            }
            else
            {
                // The result is the IV followed by the ciphertext, so a 16-byte IV and 20 bytes of
                // data give 16 + 32 = 48 bytes.
                byte[] finaloutputdata = new byte[iv.Length + outputdata.Length];
                Array.Copy(iv, finaloutputdata, iv.Length);
                Array.Copy(outputdata, 0, finaloutputdata, iv.Length, outputdata.Length);
                return finaloutputdata;
            }
        }

        /// <summary>
        /// The IV comes before the key in this parameter list, unlike the other methods here. The
        /// whole array is decrypted, so an IV prefix written by EncryptPush must be split off by
        /// the caller and passed as iv.
        /// </summary>
        public static byte[] DecryptPush(byte[] toDecryptData, byte[] iv,
          byte[] skey)
        {
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = skey;
            rijndaelManaged.IV = iv;
            rijndaelManaged.Mode = CipherMode.CBC;
            // Zeros padding removes nothing on decryption, so the result keeps the full input
            // length, including any padding bytes the sender added. The input must also be whole
            // 16-byte blocks.
            rijndaelManaged.Padding = PaddingMode.Zeros;

            ICryptoTransform ict = rijndaelManaged.CreateDecryptor();
            return ict.TransformFinalBlock(toDecryptData, 0, toDecryptData.Length);
        }
    }
}
