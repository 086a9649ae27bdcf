/*
 * xUnit tests that check SyreBex.Utils helpers against fixed inputs: a config file read from the
 * test's base directory, standard hash and CRC values, AES-CBC block vectors, the remote-hash list
 * of an empty file, and query-string parsing. Each test that writes a file deletes it in a finally
 * block. The Bytes and Hex helpers turn hex vectors into bytes and back.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SyreBex.Common.Enum;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// The helpers of SyreBex.Utils: the ServerConfig reader and the hashes and ciphers.
    /// </summary>
    public class UtilsTests
    {
        [Fact]
        public void ServerConfigHelper_ReadsTheCnRegionOfTheServerConfigFile()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfigTest");
            // The eu region also has a PUSH entry, so the expected cn value shows the helper
            // picked the cn section.
            File.WriteAllText(file, "{\"cn\":{\"checkNetWork\":\"http://127.0.0.1:8080/check\",\"PUSH\":\"http://127.0.0.1:8081\"},\"eu\":{\"PUSH\":\"x\"}}");
            try
            {
                Assert.True(ServerConfigHelper.isFileExist(true));
                Assert.Equal("http://127.0.0.1:8081", ServerConfigHelper.GetServerAddress(ServiceAddressEnum.PUSH, true));
                Assert.Equal("http://127.0.0.1:8080/check", ServerConfigHelper.GetServerAddress(ServiceAddressEnum.checkNetWork, true));
            }
            finally
            {
                File.Delete(file);
            }
            // Runs after the delete, so the test expects isFileExist to check the disk on each
            // call rather than reuse an earlier result.
            Assert.False(ServerConfigHelper.isFileExist(true));
        }

        [Fact]
        public void Hashes_AndCiphers_MatchKnownVectors()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptHelper.MD5Encrypt("abc"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", EncryptHelper.SHA256Encrypt("abc"));
            // RFC 4231, test case 2.
            Assert.Equal("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843",
                Hex(EncryptHelper.HmacSHA256(Encoding.ASCII.GetBytes("Jefe"), Encoding.ASCII.GetBytes("what do ya want for nothing?"))));
            // The helper returns an unsigned 64-bit value, hence the UL literal; 0xCBF43926 is the
            // standard CRC-32 check value for "123456789".
            Assert.Equal(0xCBF43926UL, CRC32Helper.GetCRC32Str("123456789"));

            // NIST SP 800-38A, F.2.1 (AES-128-CBC) and F.2.5 (AES-256-CBC), first block.
            byte[] iv = Bytes("000102030405060708090a0b0c0d0e0f");
            byte[] plain = Bytes("6bc1bee22e409f96e93d7e117393172a");
            byte[] key128 = Bytes("2b7e151628aed2a6abf7158809cf4f3c");
            byte[] key256 = Bytes("603deb1015ca71be2b73aef0857d77811f352c073b6108d72d9810a30914dff4");
            // The output may hold more than one block, so only the first 16 bytes (32 hex
            // characters) are compared with the vector's first block.
            Assert.Equal("7649abac8119b246cee98e9b12e9197d", Hex(AESCBCUtils.EncryptNoHead(plain, key128, iv)).Substring(0, 32));
            byte[] cipher = AESCBCUtils.AES_CBC_256_Encrypt(plain, key256, iv);
            Assert.Equal("f58c4c04d6e5f1ba779eabfb5f7bfbd6", Hex(cipher).Substring(0, 32));
            // The round trip must give back exactly the 16 input bytes, so anything added during
            // encryption has to be removed on decryption.
            Assert.Equal(plain, AESCBCUtils.AES_CBC_256_Decrypt(cipher, key256, iv));
        }

        [Fact]
        public void CRC32Helper_GetFileRemote_OfAnEmptyFile_HashesTwoEmptyBlocks()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmptyRemoteTest");
            File.WriteAllBytes(file, new byte[0]);
            try
            {
                string empty = EncryptHelper.MD5Encrypt(new byte[0]);
                // The expected value is a JSON array holding the empty-input MD5 twice.
                Assert.Equal("[\"" + empty + "\",\"" + empty + "\"]", CRC32Helper.GetFileRemote(file, empty));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void NetHelper_GetQueryString_KeepsTheLastValueBeforeATrailingAmpersand()
        {
            var query = NetHelper.GetQueryString("?code=abc&");
            Assert.Equal("abc", query["code"]);
        }

        private static byte[] Bytes(string hex)
        {
            // Integer division drops an odd trailing character; for example, "2b7e" gives {0x2b,
            // 0x7e}.
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private static string Hex(byte[] data)
        {
            // BitConverter yields "2B-7E", which becomes "2b7e" to match the lowercase vectors.
            return BitConverter.ToString(data).Replace("-", "").ToLower();
        }
    }
}
