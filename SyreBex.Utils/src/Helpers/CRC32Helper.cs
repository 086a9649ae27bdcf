/*
 * Computes standard CRC-32 checksums of UTF-8 strings and builds a short sampling fingerprint of a
 * file from them. GetCRC32Str rebuilds the shared lookup table through GetCRC32Table and then
 * folds each input byte through it. GetFileRemote takes the file's MD5 (supplied or computed
 * through FileHelper.GetFileMd5) and uses the CRC-32 of that MD5 plus "1" and plus "2" to pick two
 * offsets. It hashes the block of up to 4097 bytes at each offset with EncryptHelper.MD5Encrypt
 * and joins the two digests into one bracketed, quoted string.
 */
using System;
using System.IO;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// CRC32计算HASH帮助类
    /// </summary>
    public class CRC32Helper
    {
        /// <summary>
        /// Holds 256 entries indexed by a byte value, each a 32-bit value stored in a ulong; it
        /// stays null until GetCRC32Table has run once.
        /// </summary>
        protected static ulong[] Crc32Table;

        /// <summary>
        /// 获取crc32表
        /// </summary>
        public static void GetCRC32Table()
        {
            // The table is rebuilt on every GetCRC32Str call; it is filled in a local array and
            // only then shared, so another thread never reads a half-filled table.
            ulong[] table = new ulong[256];
            int i, j;
            ulong dwCrc;

            for(i = 0; i < 256; i++)
            {
                // Each entry is the CRC of the single byte i, processed one bit at a time from the
                // low end. A 1 bit shifts right and XORs in 0xEDB88320, the reflected standard
                // CRC-32 polynomial.
                dwCrc = (ulong)i;
                for(j = 8; j>0; j--)
                {
                    if ((dwCrc & 1) == 1)
                    {
                        dwCrc = (dwCrc >> 1) ^ 0xEDB88320;
                    }
                    else
                    {
                        dwCrc >>= 1;
                    }
                }
                table[i] = dwCrc;
            }
            Crc32Table = table;
        }



        /// <summary>
        /// 获取string的CRC32哈希值。
        /// </summary>
        /// <param name="sInputString">输入的字符串</param>
        /// <returns>字符串CRC32哈希值</returns>
        public static ulong GetCRC32Str(string sInputString)
        {
            GetCRC32Table();
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(sInputString);

            // Starting at all ones and XORing with all ones at the end follow the standard CRC-32;
            // the result fits in the low 32 bits, for example "123456789" gives 0xCBF43926.
            ulong dwCrc32 = 0xFFFFFFFF;
            int len = buffer.Length;
            UInt32 i;
            for (i = 0; i < len; i++)
            {
                // The table index is the low byte of the running CRC XORed with the next input
                // byte, so it always falls in 0–255.
                dwCrc32 = ((dwCrc32) >> 8) ^ Crc32Table[(dwCrc32 & 0xFF) ^ buffer[i]];
            }

            return (dwCrc32 ^ 0xFFFFFFFF);
        }

 

        /// <summary>
        /// 获取文件片段化数据.
        /// </summary>
        /// <param name="filePath">文件路径.</param>
        /// <param name="md5">文件的MD5</param>
        /// <returns>片段化数据值</returns>
        public static string GetFileRemote(string filePath, string md5 = null)
        {
            string fileMd5 = null;
            long fileSize = 0;
            string qCloudBlocksSHA1 = null;

            using (FileStream fStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (md5 != null)
                {
                    fileMd5 = md5;
                }
                else
                {
                    fileMd5 = FileHelper.GetFileMd5(filePath, out fileSize).Replace("-", "").ToLower();
                }

                fileSize = fStream.Length;
                System.Collections.Generic.List<string> strOutType = new System.Collections.Generic.List<string>() { "1", "2" };

                // Both offsets depend only on the MD5 text and the file size, so the same file
                // with the same MD5 string always samples the same two blocks. A supplied md5 is
                // used exactly as given, not lowercased.
                for (int n = 0; n < strOutType.Count; n++)
                {
                    // An empty file starts at 0 and gives an empty block.
                    double iStart = fileSize == 0 ? 0 : (double)GetCRC32Str(fileMd5 + strOutType[n]) % fileSize;
                    double iEnd = iStart + 4096;

                    // A block that would run past the end is cut to end at the last byte. For
                    // example, with a 10000-byte file and a start of 7000, iEnd becomes 9999 and
                    // the block holds 3000 bytes. A start of 100 gives 4097 bytes.
                    if (iEnd > fileSize)
                    {
                        iEnd = fileSize - 1;
                    }

                    var lenLong = (long)(iEnd - iStart) + 1;
                    byte[] sub = new byte[lenLong];
                    fStream.Seek((long)iStart, SeekOrigin.Begin);
                    // The block length is at most 4097, so subsize works out to 1 and the loop
                    // below does a single read of lenLong bytes.
                    var subsize = (int)((lenLong - lenLong % int.MaxValue) / int.MaxValue + 1);

                    for (int i = 0; i < subsize; i++)
                    {
                        if (i < subsize - 1)
                        {
                            fStream.Read(sub, i * int.MaxValue, int.MaxValue);
                            fStream.Seek((long)iStart + int.MaxValue, SeekOrigin.Begin);
                        }
                        else
                        {
                            fStream.Read(sub, i * int.MaxValue, (int)(lenLong - i * i * int.MaxValue));
                        }
                    }

                    var tempMD5 = EncryptHelper.MD5Encrypt(sub);
                    if (n == 0)
                    {
                        // The finished value has the form ["digest1","digest2"], with each digest
                        // in lowercase hex.
                        qCloudBlocksSHA1 = "[\"" + tempMD5 + "\",";
                    }
                    else
                    {
                        qCloudBlocksSHA1 += "\"" + tempMD5 + "\"]";
                    }
                }
            }

            return qCloudBlocksSHA1;
        }
    }
}
