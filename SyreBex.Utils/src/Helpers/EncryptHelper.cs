/*
 * Wraps .NET hashing, HMAC, random key generation and a P-256 Diffie-Hellman key exchange as
 * static helpers. Output formats differ by method: MD5Encrypt and SHA256Encrypt give lowercase
 * hex, GetMD5Hash and GetFileHash give uppercase hex, and SHA256 gives Base64. Each call creates
 * its own algorithm object, so no state is shared between calls. GetEDCHSharedKey creates a new
 * key pair each time, returns this side's public point through its out parameter and derives key
 * material against the peer's key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 数据加密帮助类
    /// </summary>
    public class EncryptHelper
    {
        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string data)
        {
            MD5Cng md5Cng = new MD5Cng();
            string strHashData = BitConverter.ToString(md5Cng.ComputeHash(UTF8Encoding.UTF8.GetBytes(data))).Replace("-", "").ToLower();
            return strHashData;
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string MD5Encrypt(byte[] data)
        {
            MD5Cng md5Cng = new MD5Cng();
            string strHashData = BitConverter.ToString(md5Cng.ComputeHash(data)).Replace("-", "").ToLower();
            return strHashData;
        }
       
        /// <summary>
        /// SHA256算法 将data加密，生成hash校验串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string SHA256Encrypt(byte[] data)
        {
            SHA256Cng sha256Cng = new SHA256Cng();
            string strHashData = BitConverter.ToString(sha256Cng.ComputeHash(data)).Replace("-", "").ToLower();
            return strHashData;
        }

        /// <summary>
        /// SHA256算法 将stream加密，生成hash校验串
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static string SHA256Encrypt(Stream stream)
        {
            SHA256Cng sha256Cng = new SHA256Cng();
            string strHashData = BitConverter.ToString(sha256Cng.ComputeHash(stream)).Replace("-", "").ToLower();
            return strHashData;
        }

        /// <summary>
        /// SHA256算法 将字符串加密，生成hash校验串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string SHA256Encrypt(string data)
        {
            return SHA256Encrypt(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// SHA256加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string SHA256(string str)
        {
            byte[] SHA256Data = Encoding.UTF8.GetBytes(str);
            SHA256Managed Sha256 = new SHA256Managed();
            // This returns Base64, unlike the hex strings from SHA256Encrypt, so the two are not
            // interchangeable.
            return Convert.ToBase64String(Sha256.ComputeHash(SHA256Data));
        }

        /// <summary>
        /// HMACSHA256方式加密消息摘要
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="content">消息</param>
        /// <returns></returns>
        public static byte[] HmacSHA256(byte[] key, byte[] content)
        {
            using (var myHMACSHA256 = new HMACSHA256(key))
            {
                byte[] hashValue = myHMACSHA256.ComputeHash(content);
                return hashValue;
            }
        }


        /// <summary>
        /// 获取32位大写的md5 hash值
        /// </summary>
        /// <param name="str">想要获取hash值的文本</param>
        /// <returns>返回该文本对应的md5 hash值</returns>
        public static string GetMD5Hash(string str)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            // ASCII encoding turns each non-ASCII character into '?', so different non-ASCII
            // strings of the same length can hash the same.
            byte[] data = new ASCIIEncoding().GetBytes(str);

            string md5str = ConvertHelper.ByteToHexString((md5.ComputeHash(data)));
            return md5str;
        }

        /// <summary>
        /// 获取文件的Hash值
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>返回文件对于的SHA1 哈希值</returns>
        public static string GetFileHash(string path)
        {
            SHA1 sha1 = SHA1.Create();
            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] shaData = sha1.ComputeHash(stream);
            stream.Close();
            // This returns uppercase hex SHA-1 with no dashes, 40 characters long.
            string sha1Str = System.BitConverter.ToString(shaData).Replace("-", "");
            return sha1Str;
        }

        /// <summary>
        /// 椭圆曲线密钥交换
        /// </summary>
        /// <param name="alicePubKey"></param>
        /// <param name="clientKeydata"></param>
        /// <returns></returns>
        public static byte[] GetEDCHSharedKey(string alicePubKey, out byte[] clientKeydata)
        {
            byte[] sharedKey;

            // A new ephemeral P-256 key pair is made on every call, so each call yields different
            // key material.
            CngKey key1 = CngKey.Create(CngAlgorithm.ECDiffieHellmanP256);
            byte[] publicBlob = key1.Export(CngKeyBlobFormat.EccPublicBlob);

            byte[] shanghaijianNeedKey = publicBlob;

            // The exported blob has an 8-byte header followed by the 32-byte X and 32-byte Y
            // coordinates. Copying from index 7 takes the header's last byte plus both
            // coordinates, 65 bytes in all. The first byte is then overwritten with 0x04, which
            // gives the 0x04‖X‖Y uncompressed point form.
            clientKeydata = new byte[EC_256_KEY_SIZE];
            for (int i = 0; i < EC_256_KEY_SIZE; i++)
            {
                clientKeydata[i] = shanghaijianNeedKey[i + 7];
            }
            clientKeydata[0] = 0x04; // uncompressed point marker

            // The peer key is rebuilt as a CNG public blob. Its header is the "ECK1" magic
            // followed by the coordinate length 32 as a little-endian int, and 64 bytes of X and Y
            // follow.
            byte[] bStr = Convert.FromBase64String(alicePubKey);
            byte[] serverPubKey = new byte[8 + 64];
            serverPubKey[0] = (byte)69; //'E'
            serverPubKey[1] = (byte)67; //'C'
            serverPubKey[2] = (byte)75; //'K'
            serverPubKey[3] = (byte)49; //'1'
            serverPubKey[4] = (byte)AES_256_KEY_LEN << 0;
            serverPubKey[5] = (byte)0x00;
            serverPubKey[6] = (byte)0x00;
            serverPubKey[7] = (byte)0x00;
            // This takes bytes 27 through 90 of the decoded input, the last 64 bytes of an input
            // the size of ASN1_PUBKEY_SIZE. A shorter input throws an index error.
            for (int i = 0; i < 64; i++)
            {
                serverPubKey[8 + i] = bStr[27 + i];
            }

            using (var keyECDH = new ECDiffieHellmanCng(key1))
            {
                using (CngKey pubKey2 = CngKey.Import(serverPubKey, CngKeyBlobFormat.EccPublicBlob))
                {
                    // DeriveKeyMaterial applies ECDiffieHellmanCng's default key derivation, a
                    // SHA-256 hash of the secret. It does not return the raw shared point.
                    sharedKey = keyECDH.DeriveKeyMaterial(pubKey2);
                    return sharedKey;
                }
            }
        }

        /// <summary>
        /// 随机生成密钥
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static byte[] CreateSecretKey(int num)
        {
            byte[] key = new byte[num];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(key);
            return key;
        }

        /// <summary>
        /// 字节数组转字符串；忽略length后面的元素
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string byteToHexStr(byte[] bytes, int length)
        {
            string str = "";
            if (bytes != null)
            {
                // This reads the first length bytes, so length must not exceed bytes.Length.
                for (int i = 0; i < length; i++)
                {
                    str += bytes[i].ToString("X2");
                }
            }
            return str;
        }
        /// <summary>
        /// 客户端传来的sharedKey字符串转成byte
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        private static byte[] strToToHexByte(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            // Spaces are removed first; an odd length then gets a trailing space so the length
            // divides evenly into two-character hex pairs.
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        public const int AES_128_KEY_LEN = 16;
        public const int AES_128_IV_LEN = 16;
        public const int AES_256_KEY_LEN = 32;
        /// <summary>
        /// Both sizes refer to uncompressed P-256 keys: 65 bytes is the 0x04‖X‖Y point.
        /// </summary>
        public const int ASN1_PUBKEY_SIZE = 91;	/* EC-256 */
        public const int EC_256_KEY_SIZE = 65;
    }
}
