/*
 * Converts between a file on disk and a byte array, either loading a whole file into memory or
 * writing a buffer out as a new file.
 */
using System;
using System.IO;
using SyreBex.Utils.Helpers;

namespace SyreBex.Global
{
    public class FileBinaryConvertHelper
    {
        public static byte[] File2Bytes(string path)
        {
            // A missing file gives an empty array rather than an exception.
            if (!File.Exists(path))
                return new byte[] { };
            FileInfo fi = new FileInfo(path);
            byte[] buff = new byte[fi.Length];
            FileStream fs = fi.OpenRead();
            fs.Read(buff, 0, Convert.ToInt32(fs.Length));
            fs.Close();
            return buff;
        }
        public static void Bytes2File(byte[] buff, string savepath)
        {
            // The existing file is deleted first because FileMode.CreateNew throws if the path
            // already exists.
            if (File.Exists(savepath))
            {
                File.Delete(savepath);
            }

            FileStream fs = new FileStream(savepath, FileMode.CreateNew);
            BinaryWriter bw = new BinaryWriter(fs);

            bw.Write(buff, 0, buff.Length);
            bw.Close();
            fs.Close();
        }
    }
}
