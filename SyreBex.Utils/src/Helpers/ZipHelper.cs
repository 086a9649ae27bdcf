/*
 * Copies folder trees recursively and creates zip archives from a folder's contents.
 */
using System.IO;
using System.IO.Compression;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 压缩帮助类
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// 复制文件夹（含子文件夹），源不存在时不做任何事
        /// </summary>
        public static void CopyDir(string source, string target)
        {
            if (!Directory.Exists(source))
            {
                return;
            }
            // CreateDirectory does nothing when the target already exists, so copying into an
            // existing folder merges the trees.
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                // Files with the same name in the target are overwritten.
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (string folder in Directory.GetDirectories(source))
            {
                // Each subfolder is copied by recursion into a target subfolder of the same name.
                CopyDir(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }

        /// <summary>
        /// 把文件夹内容压缩为zip文件（已存在时覆盖）
        /// </summary>
        public static void CreateZip(string folder, string zipPath)
        {
            if (File.Exists(zipPath))
            {
                // The existing file is removed first because ZipFile.CreateFromDirectory throws
                // when the destination exists.
                File.Delete(zipPath);
            }
            // This overload stores the folder's contents without the folder itself as a top-level
            // entry.
            ZipFile.CreateFromDirectory(folder, zipPath);
        }
    }
}
