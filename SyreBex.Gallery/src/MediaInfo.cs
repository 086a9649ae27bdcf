/*
 * Wraps the MediaInfo native library behind a single instance handle created in the constructor.
 * When the library cannot be loaded, the handle stays zero and every method returns a neutral
 * value instead of calling native code: 0 from Open, an empty string from Get and a fixed message
 * from Option. A file is opened with Open, queried with Get and released with Close.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreBex.Gallery
{
    /// <summary>
    /// MediaInfo 的流类型（与 MediaInfo.dll 的 stream_t 取值相同）
    /// </summary>
    public enum StreamKind
    {
        /// <summary>
        /// The members are cast to IntPtr and passed to the library, so their order fixes the
        /// values 0 to 6 and must not change.
        /// </summary>
        General,
        Video,
        Audio,
        Text,
        Other,
        Image,
        Menu
    }

    /// <summary>
    /// MediaInfo.dll（MediaArea 的媒体信息库）的调用封装，与其 MediaInfoDLL.cs 相同的用法：
    /// 库不能加载时 Option 返回 "Unable to load MediaInfo library"，其它调用返回空
    /// </summary>
    public class MediaInfo
    {
        private const string Library = "MediaInfo.dll";

        private readonly IntPtr _handle;

        public MediaInfo()
        {
            try
            {
                // Any exception, not only a missing library or entry point, leaves the handle at
                // zero.
                _handle = MediaInfo_New();
            }
            catch (Exception)
            {
                // DllNotFoundException or EntryPointNotFoundException: the library is not installed.
                _handle = IntPtr.Zero;
            }
        }

        public int Open(string fileName)
        {
            // Without a handle this reports 0, the same value as a file that could not be opened.
            return _handle == IntPtr.Zero ? 0 : (int)MediaInfo_Open(_handle, fileName);
        }

        public void Close()
        {
            if (_handle != IntPtr.Zero)
            {
                MediaInfo_Close(_handle);
            }
        }

        /// <summary>
        /// 第 streamNumber 个 streamKind 流的 parameter 信息（文本），例如 Video 0 "Format"
        /// </summary>
        public string Get(StreamKind streamKind, int streamNumber, string parameter)
        {
            if (_handle == IntPtr.Zero)
            {
                // With no handle there is no query, and callers get an empty string, as for an
                // unknown field.
                return string.Empty;
            }

            // The last two arguments are MediaInfo_Info_Text and MediaInfo_Info_Name.
            return Marshal.PtrToStringUni(MediaInfo_Get(_handle, (IntPtr)streamKind, (IntPtr)streamNumber, parameter, (IntPtr)1, (IntPtr)0)) ?? string.Empty;
        }

        public string Option(string option, string value)
        {
            if (_handle == IntPtr.Zero)
            {
                return "Unable to load MediaInfo library";
            }

            // A null native pointer becomes an empty string.
            return Marshal.PtrToStringUni(MediaInfo_Option(_handle, option, value)) ?? string.Empty;
        }

        [DllImport(Library)]
        private static extern IntPtr MediaInfo_New();

        [DllImport(Library, CharSet = CharSet.Unicode)]
        private static extern IntPtr MediaInfo_Open(IntPtr handle, string fileName);

        [DllImport(Library)]
        private static extern void MediaInfo_Close(IntPtr handle);

        [DllImport(Library, CharSet = CharSet.Unicode)]
        private static extern IntPtr MediaInfo_Get(IntPtr handle, IntPtr streamKind, IntPtr streamNumber, string parameter, IntPtr kindOfInfo, IntPtr kindOfSearch);

        [DllImport(Library, CharSet = CharSet.Unicode)]
        private static extern IntPtr MediaInfo_Option(IntPtr handle, string option, string value);
    }
}
