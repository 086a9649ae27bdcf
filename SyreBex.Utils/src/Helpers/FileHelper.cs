/*
 * Static file utilities shared by the client. They cover paths under the user's local and roaming
 * application data, delete and listing helpers, size and free-space queries, long-path and
 * duplicate-name handling, and MD5, SHA256 and HMAC digests of files and byte arrays. Files are
 * opened with FileShare.ReadWrite, so a file another process is still writing can still be read or
 * hashed. Text digests go through ToHex and come out as lowercase hex without separators.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 文件帮助类
    /// </summary>
    public class FileHelper
    {
        #region 路径

        /// <summary>
        /// 用户目录（不以分隔符结尾）
        /// </summary>
        public static readonly string UserProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        /// <summary>
        /// 本地应用数据目录（以分隔符结尾）
        /// </summary>
        public static readonly string UserLocalPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalvaNia") + Path.DirectorySeparatorChar;

        /// <summary>
        /// 漫游应用数据目录（以分隔符结尾），每个用户的数据库在其下
        /// </summary>
        public static readonly string UserRoamingPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalvaNia") + Path.DirectorySeparatorChar;

        /// <summary>
        /// 客户端配置文件
        /// </summary>
        public static readonly string SettingPath = UserLocalPath + "Setting.ini";

        /// <summary>
        /// 同步盘进程共用的配置文件
        /// </summary>
        public static readonly string SettingSyncPath = UserLocalPath + "SyncSetting.ini";

        #endregion

        #region 文件与文件夹

        /// <summary>
        /// 删除文件，失败只记日志
        /// </summary>
        public static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    // Clearing the attributes first lets a read-only file be deleted; File.Delete
                    // throws on such a file otherwise.
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[FileHelper.DeleteFile]" + ex.Message);
            }
        }

        /// <summary>
        /// 删除文件夹及其内容，成功（或文件夹不存在）返回true
        /// </summary>
        public static bool DeleteFolderAndFiles(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // The delete is recursive. A folder that is already missing counts as success,
                    // since it is already gone.
                    Directory.Delete(path, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[FileHelper.DeleteFolderAndFiles]" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 递归列出文件夹内容：先列本层文件，再对每个子文件夹先列出该文件夹、后列其内容
        /// </summary>
        public static void GetDirectoryFiles(string path, List<string> files)
        {
            // Example: a folder holding x.txt and sub\y.txt yields x.txt, sub, sub\y.txt. Folders
            // are entries too, and an exception from an unreadable folder reaches the caller.
            files.AddRange(Directory.GetFiles(path));
            foreach (string folder in Directory.GetDirectories(path))
            {
                // Each folder is added before its contents, so a caller working through the list
                // in order meets a folder before its children.
                files.Add(folder);
                GetDirectoryFiles(folder, files);
            }
        }

        /// <summary>
        /// 文件夹占用大小（字节），不含只占位未下载的云文件
        /// </summary>
        public static long GetDirectoryLength(string path)
        {
            return SumLength(path, false);
        }

        /// <summary>
        /// 文件夹大小（字节），含占位的云文件
        /// </summary>
        public static long GetDirectoryLengthWithPlaceHlder(string path)
        {
            return SumLength(path, true);
        }

        /// <summary>
        /// 磁盘可用空间（MB）；path可为盘符、盘根或其下任意路径
        /// </summary>
        public static long GetDiskFreeSpace(string path)
        {
            // A single letter such as "D" becomes "D:\". Any other path, relative or absolute, is
            // made absolute and cut to its root, so "D:\a\b" gives "D:\".
            string root = path.Length == 1 ? path + ":" + Path.DirectorySeparatorChar : Path.GetPathRoot(Path.GetFullPath(path));
            // Integer division rounds down, so 1,572,863 free bytes are reported as 1 MB.
            return new DriveInfo(root).AvailableFreeSpace / (1024 * 1024);
        }

        /// <summary>
        /// 读取文件全部内容（允许其他进程同时写）
        /// </summary>
        public static byte[] GetFileData(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// 文件长度，文件不存在时为0
        /// </summary>
        public static long GetFileLenght(string path)
        {
            // A missing file yields 0, the same as an empty file, so this value cannot tell the
            // two apart.
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        /// <summary>
        /// 文件MIME类型
        /// </summary>
        public static string GetFileMimeType(string path)
        {
            // The type is looked up from the extension alone; the file's content is not read.
            return MimeMapping.GetMimeMapping(path);
        }

        /// <summary>
        /// 文件后缀（不含"."）
        /// </summary>
        public static string GetFileSuffix(string path)
        {
            // Path.GetExtension gives ".txt" for "a.txt" and "" when there is no extension, so the
            // result is "txt" or "".
            return Path.GetExtension(path).TrimStart('.');
        }

        /// <summary>
        /// 是否为隐藏文件夹
        /// </summary>
        public static bool IsHiddenDirectory(string path)
        {
            // A folder that does not exist counts as not hidden; no exception is thrown.
            return Directory.Exists(path) && new DirectoryInfo(path).Attributes.HasFlag(FileAttributes.Hidden);
        }

        /// <summary>
        /// Windows上路径超长时加"\\?\"前缀；isDirectory时按文件夹的248字符上限判断
        /// </summary>
        public static string PathTooLong(string path, bool isDirectory = false)
        {
            const string LongPathPrefix = @"\\?\";
            // Applies only where the separator is '\'. A path that already has the prefix is left
            // alone, so the prefix is never added twice. Example: a 260-character file path gets
            // "\\?\" in front, while a 259-character one passes unchanged.
            if (Path.DirectorySeparatorChar == '\\' && !path.StartsWith(LongPathPrefix) && path.Length >= (isDirectory ? 248 : 260))
            {
                return LongPathPrefix + path;
            }
            return path;
        }

        /// <summary>
        /// 重名时的新名称："a.txt"→"a(1).txt"，"a(1).txt"→"a(2).txt"
        /// </summary>
        public static string RenameFileName(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            // Only the last extension is split off, so "a.tar.gz" becomes "a.tar(1).gz".
            string name = fileName.Substring(0, fileName.Length - extension.Length);
            // Group 1 is the text before a trailing "(n)" and group 2 is its digits. "a(1)"
            // matches; "a(x)" does not, so it becomes "a(x)(1)".
            var match = Regex.Match(name, @"^(.*)\((\d+)\)$");
            if (match.Success)
            {
                // long.Parse throws OverflowException when the digits are beyond long's range.
                return match.Groups[1].Value + "(" + (long.Parse(match.Groups[2].Value) + 1) + ")" + extension;
            }
            return name + "(1)" + extension;
        }

        /// <summary>
        /// 所选文件夹与同步文件夹是否相同或互相包含
        /// </summary>
        public static bool SyncCloudFolderIsSelectPathPart(string selectPath, string syncCloudFolder)
        {
            if (string.IsNullOrEmpty(selectPath) || string.IsNullOrEmpty(syncCloudFolder))
            {
                return false;
            }
            // Both paths end with exactly one separator, so "C:\Sync" does not count as containing
            // "C:\Sync2". The comparison ignores case.
            string a = Path.GetFullPath(selectPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string b = Path.GetFullPath(syncCloudFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return a.StartsWith(b, StringComparison.OrdinalIgnoreCase) || b.StartsWith(a, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 作为命令行参数传给同步进程的文本：UTF-8编码后百分号转义，只含ASCII
        /// </summary>
        public static string GetUtf8(string text)
        {
            // Example: "a b" becomes "a%20b"; null is treated as "".
            return Uri.EscapeDataString(text ?? "");
        }

        #endregion

        #region 哈希

        /// <summary>
        /// 文件MD5（小写十六进制）及大小；文件不可读时返回""且size为0
        /// </summary>
        public static string GetFileMd5(string path, out long size)
        {
            size = 0;
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var md5 = MD5.Create())
                {
                    size = stream.Length;
                    return ToHex(md5.ComputeHash(stream));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[FileHelper.GetFileMd5]" + ex.Message);
                // Errors are logged, not thrown, so callers must check for "". GetMD5HashFromFile
                // behaves the same way.
                return "";
            }
        }

        /// <summary>
        /// 文件MD5（小写十六进制）
        /// </summary>
        public static string GetMD5HashFromFile(string path)
        {
            return GetFileMd5(path, out _);
        }

        /// <summary>
        /// 文件SHA256（小写十六进制）
        /// </summary>
        public static string GetSHA256Stream(string path)
        {
            // Unlike GetFileMd5, this method lets exceptions reach the caller.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var sha256 = SHA256.Create())
            {
                return ToHex(sha256.ComputeHash(stream));
            }
        }

        /// <summary>
        /// 以key对文件内容做HMAC-SHA256
        /// </summary>
        public static byte[] GetHmacSHA256(string path, byte[] key)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var hmac = new HMACSHA256(key))
            {
                // Returns the raw digest bytes, not hex, and lets exceptions reach the caller.
                return hmac.ComputeHash(stream);
            }
        }

        /// <summary>
        /// 数据MD5（小写十六进制）
        /// </summary>
        public static string GetMD5Hash(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(data));
            }
        }

        /// <summary>
        /// 数据SHA256（小写十六进制）
        /// </summary>
        public static string GetSha256Hash(byte[] data)
        {
            using (var sha256 = SHA256.Create())
            {
                return ToHex(sha256.ComputeHash(data));
            }
        }

        #endregion

        #region private methods

        private static string ToHex(byte[] hash)
        {
            // BitConverter gives "0A-1B"; removing the dashes and lowercasing gives "0a1b".
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        /// <summary>
        /// Cloud placeholders carry the Offline attribute or RECALL_ON_DATA_ACCESS (0x400000).
        /// </summary>
        private static long SumLength(string path, bool withPlaceholders)
        {
            const FileAttributes RecallOnDataAccess = (FileAttributes)0x400000;
            // Walks every subfolder. When withPlaceholders is false, files with either placeholder
            // flag are skipped and their Length is not added. An inaccessible folder throws to the
            // caller.
            return new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories)
                .Where(f => withPlaceholders || (f.Attributes & (FileAttributes.Offline | RecallOnDataAccess)) == 0)
                .Sum(f => f.Length);
        }

        #endregion
    }
}
