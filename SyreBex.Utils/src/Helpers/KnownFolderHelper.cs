/*
 * Checks used when choosing a local sync folder: whether it is on a removable drive, whether
 * another registered sync provider owns it or a folder above or inside it, whether two folders are
 * the same, and whether files can be created there. MoveOrCopy relocates an existing sync folder,
 * moving it when it can and copying it otherwise. CheckIsPortableCache and HasOperationPermission
 * turn failures into false.
 */
using Microsoft.Win32;
using SyreBex.Common;
using System;
using System.IO;
using System.Linq;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 同步盘文件夹检查帮助类
    /// </summary>
    public class KnownFolderHelper
    {
        /// <summary>
        /// Names the sync disk shows in Explorer (English and Chinese).
        /// </summary>
        internal static readonly string[] SyncDiskNames = { "Galvorio Drive", GlobalConstDescription.syncDiskName };

        /// <summary>
        /// 本机在同步盘中的文件夹名（计算机名）
        /// </summary>
        public static string GetFolderName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// 是否位于可移动磁盘
        /// </summary>
        public static bool CheckIsPortableCache(string path)
        {
            try
            {
                return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).DriveType == DriveType.Removable;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[KnownFolderHelper.CheckIsPortableCache]" + ex.Message);
                // Any failure, such as an invalid path, is logged and treated as not removable.
                return false;
            }
        }

        /// <summary>
        /// 文件夹未被其他同步软件（已注册的同步根）占用时返回true
        /// </summary>
        public static bool CheckRootFolder(string path)
        {
            // This check reads the Windows registry, so on other platforms every folder passes.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return true;
            }
            // A trailing separator on both sides keeps "D:\Box" from matching "D:\Boxes".
            string folder = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (var manager = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\SyncRootManager"))
            {
                foreach (string name in manager?.GetSubKeyNames() ?? new string[0])
                {
                    using (var root = manager.OpenSubKey(name))
                    using (var userRoots = root?.OpenSubKey("UserSyncRoots"))
                    {
                        string displayName = root?.GetValue("DisplayNameResource") as string ?? "";
                        // Skips entries that have no UserSyncRoots subkey, and entries whose
                        // display name contains one of the sync disk's own names, so that this
                        // program's own registration does not block its folder.
                        if (userRoots == null || SyncDiskNames.Any(n => displayName.Contains(n)))
                        {
                            continue;
                        }
                        foreach (string valueName in userRoots.GetValueNames())
                        {
                            // A value that is not a string turns into "\", which the length check
                            // below skips.
                            string syncRoot = (userRoots.GetValue(valueName) as string ?? "").TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                            // Overlap in either direction rejects the folder: the other provider's
                            // root itself, a folder inside it, or a folder that contains it.
                            if (syncRoot.Length > 1 && (folder.StartsWith(syncRoot, StringComparison.OrdinalIgnoreCase) || syncRoot.StartsWith(folder, StringComparison.OrdinalIgnoreCase)))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 两个文件夹是否为同一文件夹
        /// </summary>
        public static bool CompareParallelFolder(DirectoryInfo first, DirectoryInfo second)
        {
            if (first == null || second == null)
            {
                // Two nulls count as the same folder; a single null counts as different.
                return first == second;
            }
            return string.Equals(first.FullName.TrimEnd(Path.DirectorySeparatorChar), second.FullName.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 能否在该文件夹（不存在时为其最近的已存在上级）中创建和删除文件
        /// </summary>
        public static bool HasOperationPermission(string path)
        {
            try
            {
                var folder = new DirectoryInfo(path);
                // For a path that does not exist yet, walks up to the nearest existing ancestor.
                // For example, "D:\a\b" with only "D:\" present tests "D:\".
                while (folder != null && !folder.Exists)
                {
                    folder = folder.Parent;
                }
                if (folder == null)
                {
                    return false;
                }
                string probe = Path.Combine(folder.FullName, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllBytes(probe, new byte[0]);
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                // Any failure to write or delete the probe file, such as access being denied,
                // counts as no permission.
                return false;
            }
        }

        /// <summary>
        /// 把同步文件夹内容移到新位置：同一磁盘且目标不存在时直接移动，否则复制后删除原文件夹
        /// </summary>
        public static void MoveOrCopy(string source, string target)
        {
            // Does nothing when the source is empty, missing, or the same folder as the target.
            if (string.IsNullOrEmpty(source) || !Directory.Exists(source) || CompareParallelFolder(new DirectoryInfo(source), new DirectoryInfo(target)))
            {
                return;
            }
            // Directory.Move needs the target to be absent and stays within one volume, which is
            // why both checks are made; the target's parent folder is created first.
            if (!Directory.Exists(target) && string.Equals(Path.GetPathRoot(Path.GetFullPath(source)), Path.GetPathRoot(Path.GetFullPath(target)), StringComparison.OrdinalIgnoreCase))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target).TrimEnd(Path.DirectorySeparatorChar)));
                Directory.Move(source, target);
                return;
            }
            foreach (string folder in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                // Rebuilds the folder tree by swapping the source prefix for target. For example,
                // source "C:\S" and folder "C:\S\a" give target + "\a".
                Directory.CreateDirectory(target + folder.Substring(source.Length));
            }
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Existing target files are overwritten. The source folder is deleted only after
                // every file has been copied, so an exception during copying leaves it in place.
                File.Copy(file, target + file.Substring(source.Length), true);
            }
            Directory.Delete(source, true);
        }
    }
}
