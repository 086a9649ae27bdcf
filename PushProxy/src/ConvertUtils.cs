/*
 * Stateless conversions between strings, hex text, big-endian integers, marshalled structs, GZip
 * data and BinaryFormatter payloads. There are two hex styles. StringToHexString and
 * HexStringToString use "%"-separated lowercase digits without padding. ByteToHexStr writes
 * unseparated two-digit uppercase pairs, which HexStrToByte reads back. The integer helpers always
 * put values in network (big-endian) order, whatever the host order is.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Compression;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net;
using System.Runtime.InteropServices;

namespace PushProxy
{
    /// <summary>
    /// Convert常用方法集
    /// </summary>
    class ConvertUtils
    {

        /// <summary>
        /// 字符串转16进制字符串
        /// </summary>
        /// <param name="s"></param>
        /// <param name="encode"></param>
        /// <returns></returns>
        public static string StringToHexString(string s, Encoding encode)
        {
            // Each byte becomes "%" plus its lowercase hex digits with no zero padding, so 0x0A
            // yields "%a" and "A" in UTF-8 yields "%41". The "%" separators are what let
            // HexStringToString split values that have no padding.
            byte[] b = encode.GetBytes(s);
            string result = string.Empty;
            for (int i = 0; i < b.Length; i++)
            {
                result += "%" + Convert.ToString(b[i], 16);
            }

            return result;
        }

        /// <summary>
        ///  字符串16进制字符串转字符串
        /// </summary>
        /// <param name="hs"></param>
        /// <param name="encode"></param>
        /// <returns></returns>
        public static string HexStringToString(string hs, Encoding encode)
        {

            // Splitting on "%" and dropping empty entries means a leading "%" or a doubled
            // separator is ignored. Each token must be valid hex of at most one byte, or
            // Convert.ToByte throws. An empty input gives an empty string.
            string[] chars = hs.Split(new char[] { '%' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] b = new byte[chars.Length];
            for (int i = 0; i < chars.Length; i++)
            {
                b[i] = Convert.ToByte(chars[i], 16);
            }
            return encode.GetString(b);
        }


        /// <summary>
        /// 16进制字符串转换成Byte数组
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] HexStrToByte(string hexString)
        {
            // Spaces are removed first. An odd-length input gets a trailing space, so the last
            // pair is a single digit after Trim: "ABC" becomes pairs "AB" and "C", giving {0xAB,
            // 0x0C}.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);
            return returnBytes;
        }


        /// <summary>
        /// 十六进制的byte数组转为字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteToHexStr(byte[] bytes)
        {
            // Writes two uppercase digits per byte with no separators, so {0x0A, 0xFF} gives
            // "0AFF". A null array yields an empty string rather than throwing.
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }



        /// <summary>
        /// short to Bytes
        /// </summary>
        /// <returns>转换后的字节数组</returns>
        /// <param name="value">要转换的short值</param>
        public static byte[] ShortToBigByteArray(short value)
        {
            // HostToNetworkOrder swaps the bytes on little-endian hosts, so GetBytes then emits
            // big-endian order: 0x0102 becomes {0x01, 0x02}.
            value = IPAddress.HostToNetworkOrder(value);
            return BitConverter.GetBytes(value);
        }


        /// <summary>
        /// Works like ShortToBigByteArray but with four bytes, so 0x01020304 becomes {0x01, 0x02,
        /// 0x03, 0x04}.
        /// </summary>
        public static byte[] IntToBigByteArray(int value)
        {
            value = IPAddress.HostToNetworkOrder(value);
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// 转换为大端整数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int BigByteArrayToInt(byte[] value)
        {
            // Reads only the first four bytes as big-endian. The array must hold at least four
            // bytes, or BitConverter throws.
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(value, 0));
        }


        public static short BigByteArrayToShort(byte[] value)
        {
            // Reads only the first two bytes as big-endian, the inverse of ShortToBigByteArray.
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt16(value, 0));
        }


        /// <summary>
        /// string->byte[]
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static byte[] StringToByteArray(String param)
        {
            return Encoding.UTF8.GetBytes(param);
        }


        /// <summary>
        /// Byte数组转换为字符串
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string ByteArrayToString(byte[] param)
        {
            return Encoding.UTF8.GetString(param);
        }


        /// <summary>
        /// 字节数组转结构体
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="strcutType"></param>
        /// <returns></returns>
        public static object BytesToStruct(byte[] bytes, Type strcutType)
        {
            // Logs and returns null when the input is null, when it is shorter than the type's
            // marshalled size, or when marshalling throws. A longer array is copied in full to
            // unmanaged memory, but PtrToStructure reads only the first typeSize bytes. The
            // finally block frees the unmanaged buffer on every path.
            if (bytes == null) { LogUtils.Info("(BytesToStruct) bytes is NULL");  return null; }

            int typeSize = Marshal.SizeOf(strcutType);

            int size = bytes.Length;
            if (size < typeSize) { LogUtils.Info(String.Format("(BytesToStruct)：TypeSize={0} vs memory size={1}", typeSize, size)); return null; }

            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, 0, buffer, size);
                return Marshal.PtrToStructure(buffer, strcutType);
            }
            catch (Exception e)
            {
                LogUtils.Info(String.Format("(BytesToStruct)：TypeSize={0} vs memory size={1}", typeSize, size) + e.Message);
                return null;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }


        /// <summary>
        /// 结构体转字节数组
        /// </summary>
        /// <param name="strcutObject"></param>
        /// <returns></returns>
        public static byte[] StructToBytes(object strcutObject)
        {
            // Marshals the struct into a freshly allocated unmanaged block and copies it out.
            // fDeleteOld is false because the new block holds no earlier structure to release. The
            // result length equals Marshal.SizeOf, which is the minimum BytesToStruct accepts.
            int size = Marshal.SizeOf(strcutObject);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(strcutObject, buffer, false);
            byte[] bytes = new byte[size];
            Marshal.Copy(buffer, bytes, 0, size);
            Marshal.FreeHGlobal(buffer);
            return bytes;
        }





        /// <summary>
        /// GZIP压缩
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] CompressBytes(byte[] bytes)
        {
            // The GZipStream must be disposed before ToArray so that it writes its final block and
            // footer. ToArray still works after that dispose has closed the MemoryStream.
            using (MemoryStream outputStream = new MemoryStream())
            {
                using (GZipStream compressionStream = new GZipStream(outputStream, CompressionMode.Compress))
                {
                    compressionStream.Write(bytes, 0, bytes.Length);
                }
                return outputStream.ToArray();
            }
        }


        /// <summary>
        /// GZip解压
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Decompress(byte[] data)
        {
            // Reads the decompressed stream in 256-byte chunks until Read returns 0, appending
            // each chunk to the output. Input that is not valid GZip makes the stream throw, and
            // nothing here catches it.
            using (MemoryStream outputStream = new MemoryStream())
            {
                using (GZipStream compressionStream = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                {
                    byte[] decompressBuffer = new byte[256];
                    int nRead;
                    while ((nRead = compressionStream.Read(decompressBuffer, 0, decompressBuffer.Length)) != 0)
                    {
                        outputStream.Write(decompressBuffer, 0, nRead);
                    }
                }

                return outputStream.ToArray();
            }
        }


        /// <summary>
        /// 序列化转换为字节码
        /// </summary>
        /// <param name="obj">待序列化对象</param>
        /// <returns></returns>
        public static byte[] ObjectSerialze(Object obj)
        {
            // BinaryFormatter requires the object graph to be marked serializable. The stream is
            // rewound and its whole content is copied into an array of exactly ms.Length bytes.
            MemoryStream ms = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(ms, obj);
            byte[] myarrays = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(myarrays, 0, (int)ms.Length);
            ms.Close();
            return myarrays;
        }


        /// <summary>
        /// 字节码转换为序列化对象
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static Object ArrayDeserialize(byte[] array)
        {
            // This is the inverse of ObjectSerialze. The bytes are written to a stream, which is
            // rewound to position 0 so Deserialize reads from the start. The caller must cast the
            // returned object.
            MemoryStream ms = new MemoryStream();
            ms.Write(array, 0, array.Length);
            ms.Position = 0;
            BinaryFormatter bf = new BinaryFormatter();
            object obj = bf.Deserialize(ms);
            ms.Close();
            return obj;
        }
    }
}
