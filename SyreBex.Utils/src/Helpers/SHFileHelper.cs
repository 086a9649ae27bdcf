/*
 * Deletes, copies, moves and renames through the Windows shell's SHFileOperation rather than
 * System.IO, with all dialogs suppressed. Each public method fills a fresh SHFILEOPSTRUCT, expands
 * its paths to full form, calls the shell and returns the shell's code, where 0 means success. A
 * nonzero code is turned into text by GetErrorString and logged. Delete, copy and move ask for
 * undo support, while rename instead has the shell pick a new name on collision.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SyreBex.Utils.Helpers
{
    public class SHFileHelper
    {
        private const string FILE_SPLITER = "\0";

        /// <summary>
        /// The sequential Unicode layout must mirror the native structure field for field, so order
        /// and types must not change. pFrom and pTo are null-separated lists ended by an extra
        /// null. The marshaler adds one terminator itself, which is why each caller appends one
        /// more null character.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class SHFILEOPSTRUCT
        {
            public IntPtr hwnd;

            public wFunc wFunc;

            public string pFrom;

            public string pTo;

            public FILEOP_FLAGS fFlags;

            public bool fAnyOperationsAborted;

            public IntPtr hNameMappings;

            public string lpszProgressTitle;
        }

        /// <summary>
        /// Numbering starts at 1 and counts upward, so FO_COPY is 2, FO_DELETE 3 and FO_RENAME 4.
        /// These values must equal the shell's operation codes.
        /// </summary>
        private enum wFunc
        {
            FO_MOVE = 1,

            FO_COPY,

            FO_DELETE,

            FO_RENAME
        }

        /// <summary>
        /// These are bit values meant to be OR-ed together. FOF_SILENT | FOF_NOCONFIRMATION |
        /// FOF_ALLOWUNDO, used by delete, copy and move, is 4 + 16 + 64 = 84.
        /// </summary>
        private enum FILEOP_FLAGS
        {
            FOF_MULTIDESTFILES = 1,

            FOF_CONFIRMMOUSE = 2,

            FOF_SILENT = 4,

            FOF_RENAMEONCOLLISION = 8,

            FOF_NOCONFIRMATION = 16,

            FOF_WANTMAPPINGHANDLE = 32,

            FOF_ALLOWUNDO = 64,

            FOF_FILESONLY = 128,

            FOF_SIMPLEPROGRESS = 256,

            FOF_NOCONFIRMMKDIR = 512,

            FOF_NOERRORUI = 1024,

            FOF_NOCOPYSECURITYATTRIBS = 2048,

            FOF_NORECURSION = 4096,

            FOF_NO_CONNECTED_ELEMENTS = 8192,

            FOF_WANTNUKEWARNING = 16384,

            FOF_NORECURSEREPARSE = 32768
        }
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int SHFileOperation(SHFILEOPSTRUCT lpFileOp);
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static int DeleteFile(string path)
        {
            // num starts at 0. If path expansion throws before the shell is called, the exception
            // is only logged and the caller still receives 0.
            int num = 0;
            SHFILEOPSTRUCT sHFILEOPSTRUCT = new SHFILEOPSTRUCT();
            try
            {
                sHFILEOPSTRUCT.wFunc = wFunc.FO_DELETE;
                sHFILEOPSTRUCT.pFrom = GetFullName(path) + "\0";
                sHFILEOPSTRUCT.pTo = null;
                // This delete is silent, unconfirmed and undoable. Given a full path, the shell
                // sends the file to the Recycle Bin instead of erasing it.
                sHFILEOPSTRUCT.fFlags = (FILEOP_FLAGS.FOF_SILENT | FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_ALLOWUNDO);
                num = SHFileOperation(sHFILEOPSTRUCT);
                if (num != 0)
                {
                    LogHelper.WriteDebugLog(GetErrorString(num));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            return num;
        }
        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static int DeleteDirectory(string path)
        {
            int num = 0;
            SHFILEOPSTRUCT sHFILEOPSTRUCT = new SHFILEOPSTRUCT();
            try
            {
                sHFILEOPSTRUCT.wFunc = wFunc.FO_DELETE;
                // DirectoryInfo expands the folder path, and the shell deletes the folder together
                // with its contents.
                sHFILEOPSTRUCT.pFrom = GetDirectoryName(path) + "\0";
                sHFILEOPSTRUCT.pTo = null;
                sHFILEOPSTRUCT.fFlags = (FILEOP_FLAGS.FOF_SILENT | FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_ALLOWUNDO);
                num = SHFileOperation(sHFILEOPSTRUCT);
                if (num != 0)
                {
                    LogHelper.WriteDebugLog(GetErrorString(num));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            return num;
        }
        /// <summary>
        /// 拷贝
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        public static int Copy(string sourcePath, string destPath)
        {
            int num = 0;
            SHFILEOPSTRUCT sHFILEOPSTRUCT = new SHFILEOPSTRUCT();
            try
            {
                sHFILEOPSTRUCT.wFunc = wFunc.FO_COPY;
                sHFILEOPSTRUCT.pFrom = GetFullName(sourcePath) + "\0";
                // The destination is expanded through FileInfo too, so a relative path is resolved
                // against the current directory, the same as the source.
                sHFILEOPSTRUCT.pTo = GetFullName(destPath) + "\0";
                sHFILEOPSTRUCT.fFlags = (FILEOP_FLAGS.FOF_SILENT | FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_ALLOWUNDO);
                num = SHFileOperation(sHFILEOPSTRUCT);
                if (num != 0)
                {
                    LogHelper.WriteDebugLog(GetErrorString(num));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            return num;
        }
        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        public static int Move(string sourcePath, string destPath)
        {
            int num = 0;
            SHFILEOPSTRUCT sHFILEOPSTRUCT = new SHFILEOPSTRUCT();
            try
            {
                sHFILEOPSTRUCT.wFunc = wFunc.FO_MOVE;
                sHFILEOPSTRUCT.pFrom = GetFullName(sourcePath) + "\0";
                sHFILEOPSTRUCT.pTo = GetFullName(destPath) + "\0";
                sHFILEOPSTRUCT.fFlags = (FILEOP_FLAGS.FOF_SILENT | FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_ALLOWUNDO);
                num = SHFileOperation(sHFILEOPSTRUCT);
                if (num != 0)
                {
                    // Move logs a failure code at error level, whereas the delete and copy methods
                    // use the debug log.
                    LogHelper.WriteErrorLog(GetErrorString(num));
                }
            }
            catch (Exception)
            {
                // Move rethrows its exceptions instead of swallowing them, so its callers see path
                // errors directly.
                throw;
            }
            return num;
        }
        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        public static int Rename(string sourcePath, string destPath)
        {
            int num = 0;
            SHFILEOPSTRUCT sHFILEOPSTRUCT = new SHFILEOPSTRUCT();
            try
            {
                sHFILEOPSTRUCT.wFunc = wFunc.FO_RENAME;
                // Rename appends two nulls, so with the marshaler's terminator the list ends in
                // three. The list still ends at its first double null.
                sHFILEOPSTRUCT.pFrom = GetFullName(sourcePath) + "\0\0";
                sHFILEOPSTRUCT.pTo = GetFullName(destPath) + "\0\0";
                // There is no undo here. FOF_RENAMEONCOLLISION has the shell choose another name
                // if the target exists, and the combined value is 4 + 8 + 16 + 512 = 540.
                sHFILEOPSTRUCT.fFlags = (FILEOP_FLAGS.FOF_SILENT | FILEOP_FLAGS.FOF_RENAMEONCOLLISION | FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_NOCONFIRMMKDIR);
                num = SHFileOperation(sHFILEOPSTRUCT);
                if (num != 0)
                {
                    LogHelper.WriteErrorLog(GetErrorString(num));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            return num;
        }

        /// <summary>
        /// 得到错误信息
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        private static string GetErrorString(int n)
        {
            // Listed codes map to fixed messages. Any other nonzero code falls through to a
            // generic message ending in the number, so 5 gives that prefix followed by 5.
            if (n == 0)
            {
                return string.Empty;
            }
            switch (n)
            {
                case 2:
                    return "系统找不到指定的文件。";
                case 7:
                    return "存储控制块被销毁。您是否选择的“取消”操作？";
                case 113:
                    return "文件已存在！";
                case 115:
                    return "重命名文件操作,原始文件和目标文件必须具有相同的路径名。不能使用相对路径。";
                case 117:
                    return "I/O控制错误";
                case 123:
                    return "指定了重复的文件名";
                case 116:
                    return "The source is a root directory, which cannot be moved or renamed.";
                case 118:
                    return "Security settings denied access to the source.";
                case 124:
                    return "The path in the source or destination or both was invalid.";
                case 65536:
                    return "An unspecified error occurred on the destination.";
                case 1026:
                    return "在试图移动或拷贝一个不存在的文件.";
                case 1223:
                    return "操作被取消！";
            }
            return "未识别的错误代码：" + n;
        }

        /// <summary>
        /// 返回指定文件的完整路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static string GetFullName(string fileName)
        {
            // FileInfo.FullName resolves a relative name against the current working directory. It
            // throws on an empty or invalid path, and the callers' catch blocks deal with that.
            return new FileInfo(fileName).FullName;
        }
        /// <summary>
        /// 返回指定目录的完整路径
        /// </summary>
        /// <param name="dirName"></param>
        /// <returns></returns>
        private static string GetDirectoryName(string dirName)
        {
            // Same as GetFullName, but expands a folder path.
            return new DirectoryInfo(dirName).FullName;
        }
    }

}
