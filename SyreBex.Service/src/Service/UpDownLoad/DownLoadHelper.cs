/*
 * Base class for downloads that write into a partial file named localPath + suffix and rename it
 * once complete. A task first calls GetStartPosition, under a caller-supplied lock, to pick the
 * local path and the resume offset. It then opens a stream through the subclass's GetStream and
 * passes it to Download (one stream for the whole file) or DriveDownload (one encrypted slice per
 * call). Stop, called from another thread, sets IsStop and closes the current stream, so the read
 * loops exit. Progress, path changes and log lines go out through events, and exceptions are
 * turned into TaskException values by GetTaskException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 下载助手基类。The data goes to "localPath + suffix" (the partial file) and is moved to
    /// localPath when complete; a later start resumes from the partial file's length.
    /// </summary>
    public abstract class DownLoadHelper
    {
        /// <summary>
        /// Size of each read. It is also the starting capacity of the slice buffer when the slice
        /// length is unknown.
        /// </summary>
        private const int BufferSize = 64 * 1024;

        /// <summary>
        /// The stream that Download or DriveDownload is reading, kept only for the length of that
        /// call so Stop and Dispose can close it.
        /// </summary>
        private Stream _stream;

        /// <summary>
        /// Together with _fek, caches the last decrypted file key by its encrypted text, so the
        /// slices of one file decrypt the key only once.
        /// </summary>
        private string _fekSource;

        private byte[] _fek;

        /// <summary>
        /// 本地路径改变（改名）时触发，参数为新路径
        /// </summary>
        public event Action<string> Started;

        /// <summary>
        /// 已下载位置
        /// </summary>
        public event Action<long> Progressed;

        /// <summary>
        /// 任务日志
        /// </summary>
        public event Action<string> Log;

        /// <summary>
        /// Set by Stop; a running Download or DriveDownload returns false at its next read.
        /// </summary>
        public bool IsStop { get; private set; }

        /// <summary>
        /// With IsStop: the stop is a pause that should go back to waiting.
        /// </summary>
        public bool IsPauseToWait { get; private set; }

        /// <summary>
        /// 打开下载流；失败时返回null，statusCode为HTTP状态码（无应答时为1）
        /// </summary>
        public abstract Stream GetStream(string filePathOrUrl, out int statusCode, out long contentLength, long startPosition = 0,
            int timeout = 0, string traceid = "", Dictionary<string, string> headers = null);

        /// <summary>
        /// 停止下载
        /// </summary>
        /// <param name="isPauseToWait">暂停后回到等待</param>
        public void Stop(bool isPauseToWait = false)
        {
            IsPauseToWait = isPauseToWait;
            IsStop = true;
            // Closing the stream breaks a read that is waiting. If that read throws, Download or
            // DriveDownload catches it and returns false.
            CloseStream();
        }

        /// <summary>
        /// Closes the stream being read. IsStop is left as it is, so a task can still tell a stop
        /// from a failure afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            CloseStream();
        }

        /// <summary>
        /// 找一个未被占用的本地路径："a.txt" -> "a(1).txt" -> "a(2).txt"…, so that neither the
        /// path nor path + suffix exists.
        /// </summary>
        public string CreateNewLocalPath(string localPath, string suffix)
        {
            string folder = Path.GetDirectoryName(localPath);
            string name = Path.GetFileName(localPath);
            string path = localPath;
            // Both the final name and its partial file are checked, so the chosen path clashes
            // neither with a finished download nor with one in progress; the loop runs until such
            // a name is found.
            while (File.Exists(path) || File.Exists(path + suffix))
            {
                name = FileHelper.RenameFileName(name);
                path = Path.Combine(folder, name);
            }
            return path;
        }

        /// <summary>
        /// 获取断点位置
        /// </summary>
        /// <param name="locker">本地文件锁（多个任务同时选名）</param>
        /// <param name="localPath">本地路径</param>
        /// <param name="isNew">新任务：从0开始</param>
        /// <param name="suffix">临时文件后缀</param>
        /// <param name="taskException">失败原因</param>
        /// <param name="isUniqueId">localPath尚未被占用</param>
        /// <param name="tempLocalPath">实际使用的本地路径</param>
        /// <param name="isIOPathFail">上次写文件失败：换一个路径重新开始</param>
        /// <returns>开始位置</returns>
        public long GetStartPosition(object locker, string localPath, bool isNew, string suffix, out TaskException taskException,
            out bool isUniqueId, out string tempLocalPath, bool isIOPathFail)
        {
            taskException = TaskException.None;
            tempLocalPath = localPath;
            isUniqueId = true;
            try
            {
                // Held while the name is chosen and the partial file is created, so tasks that
                // share this lock cannot claim the same path.
                lock (locker)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                    // After a failed write, the task moves to a free path and restarts from 0
                    // instead of resuming into the old file.
                    if (isIOPathFail)
                    {
                        tempLocalPath = CreateNewLocalPath(localPath, suffix);
                        isNew = true;
                    }
                    // False when a finished file already sits at the chosen path.
                    isUniqueId = !File.Exists(tempLocalPath);
                    string partPath = tempLocalPath + suffix;
                    long position = 0;
                    // A new task, or one whose partial file is gone, gets an empty partial file
                    // (created or truncated) and starts at 0. Otherwise it resumes at the partial
                    // file's length: a partial file of 1048576 bytes returns 1048576.
                    if (isNew || !File.Exists(partPath))
                    {
                        using (new FileStream(partPath, FileMode.Create, FileAccess.Write))
                        {
                        }
                    }
                    else
                    {
                        position = new FileInfo(partPath).Length;
                    }
                    // Started fires only when the path differs from the one asked for.
                    if (tempLocalPath != localPath)
                    {
                        Started?.Invoke(tempLocalPath);
                    }
                    return position;
                }
            }
            catch (PathTooLongException ex)
            {
                taskException = TaskException.FileNameTooLong;
                LogHelper.WriteErrorLog(ex.Message);
            }
            catch (Exception ex)
            {
                taskException = TaskException.IOPathFail;
                LogHelper.WriteErrorLog(ex.Message);
            }
            // A failure also returns 0, so callers must check taskException to tell it apart from
            // a fresh start.
            return 0;
        }

        /// <summary>
        /// 把流写入本地文件，完成后改为正式文件名
        /// </summary>
        /// <param name="uniqueId">文件标识（日志用）</param>
        /// <param name="url">下载地址（日志用）</param>
        /// <param name="totalLength">文件大小，0为未知</param>
        /// <param name="localPath">本地路径</param>
        /// <param name="isLocalFileDownload">从本地文件复制：流从0开始，先跳到断点</param>
        /// <param name="suffix">临时文件后缀</param>
        /// <param name="stream">数据流</param>
        /// <param name="isUniqueId">localPath未被占用</param>
        /// <param name="startPosition">断点位置</param>
        /// <param name="taskException">失败原因</param>
        /// <returns>是否完成</returns>
        public bool Download(string uniqueId, string url, long totalLength, string localPath, bool isLocalFileDownload,
            string suffix, Stream stream, bool isUniqueId, long startPosition, out TaskException taskException)
        {
            taskException = TaskException.None;
            _stream = stream;
            try
            {
                // A local-file stream is positioned at the resume point with an absolute seek.
                // Other streams are left as they are, since their request already asked for data
                // from that offset.
                if (isLocalFileDownload && startPosition > 0)
                {
                    stream.Seek(startPosition, SeekOrigin.Begin);
                }
                long position = WriteAt(localPath + suffix, startPosition, stream);
                if (position < 0)
                {
                    // -1 from WriteAt means a stop, so taskException stays None.
                    return false;
                }
                // With a known size, a short stream is a failure: totalLength 1000 with position
                // 900 gives TransferFailed and keeps the 900-byte partial file for a later resume.
                // With size 0 (unknown), whatever arrived is taken as complete.
                if (totalLength > 0 && position < totalLength)
                {
                    Log?.Invoke("下载不完整：" + position + "/" + totalLength);
                    taskException = TaskException.TransferFailed;
                    return false;
                }
                Complete(localPath, suffix);
                return true;
            }
            catch (Exception ex)
            {
                // This also covers reads that fail because Stop closed the stream.
                taskException = GetTaskException(ex);
                LogHelper.WriteErrorLog("[DownLoadHelper]" + uniqueId + " " + ex.Message);
                return false;
            }
            finally
            {
                // Cleared so that a later Stop or Dispose does not close a stream this call no
                // longer reads.
                _stream = null;
            }
        }

        /// <summary>
        /// 下载一个加密分片：解密后写到startPosition，最后一片完成后改为正式文件名
        /// </summary>
        /// <param name="startPosition">分片在文件中的位置</param>
        /// <param name="totalLength">文件大小</param>
        /// <param name="localPath">本地路径</param>
        /// <param name="encFekStr">加密的文件密钥（十六进制：IV + 密文）</param>
        /// <param name="ivStr">分片IV（十六进制）</param>
        /// <param name="streamLength">流长度（密文）</param>
        /// <param name="suffix">临时文件后缀</param>
        /// <param name="stream">分片流</param>
        /// <param name="sliceNum">进度系数：原文长度/密文长度</param>
        /// <param name="isLastSlice">最后一片</param>
        /// <param name="taskException">失败原因</param>
        /// <returns>是否成功</returns>
        public bool DriveDownload(long startPosition, long totalLength, string localPath, string encFekStr, string ivStr,
            long streamLength, string suffix, Stream stream, double sliceNum, bool isLastSlice, out TaskException taskException)
        {
            taskException = TaskException.None;
            _stream = stream;
            try
            {
                // The whole slice's ciphertext is kept in memory because decryption works on one
                // complete array.
                MemoryStream cipher = new MemoryStream(streamLength > 0 ? (int)streamLength : BufferSize);
                byte[] buffer = new byte[BufferSize];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (IsStop)
                    {
                        return false;
                    }
                    cipher.Write(buffer, 0, read);
                    // The progress value scales ciphertext bytes to plaintext with sliceNum. For a
                    // slice at 10000 with sliceNum 0.5, 2000 ciphertext bytes read report 11000.
                    Progressed?.Invoke(startPosition + (long)(cipher.Length * sliceNum));
                }
                if (IsStop)
                {
                    return false;
                }
                // A wrong key or IV throws CryptographicException, which GetTaskException maps to
                // TransferFailed.
                byte[] plain = AESCBCUtils.Decrypt(cipher.ToArray(), GetFek(encFekStr), AESCBCUtils.strToToHexByte(ivStr));
                string partPath = localPath + suffix;
                using (FileStream fileStream = new FileStream(partPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                {
                    // Cutting the file at the slice start means slices must be written in file
                    // order; writing a slice again drops every byte after it.
                    fileStream.SetLength(startPosition);
                    fileStream.Seek(startPosition, SeekOrigin.Begin);
                    fileStream.Write(plain, 0, plain.Length);
                }
                // After the write, progress is reported as the exact plaintext end of this slice.
                Progressed?.Invoke(startPosition + plain.Length);
                if (isLastSlice)
                {
                    // The length check and the rename happen only with the last slice; earlier
                    // slices leave the partial file in place.
                    if (totalLength > 0 && startPosition + plain.Length != totalLength)
                    {
                        Log?.Invoke("下载不完整：" + (startPosition + plain.Length) + "/" + totalLength);
                        taskException = TaskException.TransferFailed;
                        return false;
                    }
                    Complete(localPath, suffix);
                }
                return true;
            }
            catch (Exception ex)
            {
                taskException = GetTaskException(ex);
                LogHelper.WriteErrorLog("[DownLoadHelper]DriveDownload " + ex.Message);
                return false;
            }
            finally
            {
                _stream = null;
            }
        }

        /// <summary>
        /// 文件密钥：encFek is IV(16) + AES-CBC(hex text of the key) under the user's sync key.
        /// </summary>
        private byte[] GetFek(string encFekStr)
        {
            if (_fek == null || _fekSource != encFekStr)
            {
                byte[] encFek = AESCBCUtils.strToToHexByte(encFekStr);
                byte[] iv = new byte[16];
                // The first 16 bytes are the IV and the rest is ciphertext.
                byte[] cipher = new byte[encFek.Length - iv.Length];
                Array.Copy(encFek, iv, iv.Length);
                Array.Copy(encFek, iv.Length, cipher, 0, cipher.Length);
                byte[] fekHex = AESCBCUtils.Decrypt(cipher, ShareData.UserInfo.G_SyncUserKey, iv);
                _fek = AESCBCUtils.strToToHexByte(Encoding.UTF8.GetString(fekHex));
                _fekSource = encFekStr;
            }
            return _fek;
        }

        /// <summary>
        /// Copies the stream to the file from position on; returns the end position, or -1 when
        /// stopped.
        /// </summary>
        private long WriteAt(string partPath, long position, Stream stream)
        {
            using (FileStream fileStream = new FileStream(partPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
            {
                // Trimming to position removes any tail past the resume point: a 5000-byte partial
                // file resumed at 4096 is cut to 4096 before writing.
                fileStream.SetLength(position);
                fileStream.Seek(position, SeekOrigin.Begin);
                byte[] buffer = new byte[BufferSize];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // A chunk read after a stop is dropped, so the file length matches the last
                    // reported progress.
                    if (IsStop)
                    {
                        return -1;
                    }
                    fileStream.Write(buffer, 0, read);
                    position += read;
                    Progressed?.Invoke(position);
                }
            }
            // Read returns 0 both at the end of the data and after Stop closes the stream, so
            // IsStop is checked again to keep a stop from passing as completion.
            return IsStop ? -1 : position;
        }

        /// <summary>
        /// Moves the partial file to its final name; a name taken meanwhile gets a new one, which
        /// is reported through Started.
        /// </summary>
        private void Complete(string localPath, string suffix)
        {
            string finalPath = localPath;
            // The shared lock keeps the existence check and the move together, so two tasks that
            // finish at once cannot pick the same final name.
            lock (ShareData.LocalFileLocker)
            {
                if (File.Exists(finalPath))
                {
                    finalPath = CreateNewLocalPath(localPath, suffix);
                }
                File.Move(localPath + suffix, finalPath);
            }
            if (finalPath != localPath)
            {
                Started?.Invoke(finalPath);
            }
            Log?.Invoke("下载完成");
        }

        /// <summary>
        /// The order of the checks matters. Long paths come first, then read timeouts and disk-full
        /// IO errors, then access and folder errors and decryption errors. Anything else goes to
        /// NetErrorHelper with TransferFailed as the default.
        /// </summary>
        private static TaskException GetTaskException(Exception ex)
        {
            if (ex is PathTooLongException)
            {
                return TaskException.FileNameTooLong;
            }
            WebException webException = ex as WebException;
            if (webException != null && webException.Status == WebExceptionStatus.Timeout)
            {
                return TaskException.NetReadTimeOut;
            }
            // ERROR_HANDLE_DISK_FULL (0x27) and ERROR_DISK_FULL (0x70)
            int code = ex.HResult & 0xFFFF;
            // Only the low 16 bits of HResult carry the Win32 error, so both disk-full codes are
            // matched after masking.
            if (ex is IOException && (code == 0x27 || code == 0x70))
            {
                return TaskException.IODiskNotEnoughSpace;
            }
            if (ex is UnauthorizedAccessException || ex is DirectoryNotFoundException)
            {
                return TaskException.IOPathFail;
            }
            if (ex is CryptographicException)
            {
                return TaskException.TransferFailed;
            }
            return NetErrorHelper.CheckNetError(TaskException.TransferFailed);
        }

        private void CloseStream()
        {
            try
            {
                // Errors while closing are logged and ignored, so Stop and Dispose do not throw.
                _stream?.Close();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }
    }
}
