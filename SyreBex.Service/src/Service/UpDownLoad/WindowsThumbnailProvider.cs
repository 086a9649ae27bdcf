/*
 * Returns a Bitmap thumbnail of a file. On Win32NT the path is turned into a Shell item through
 * shell32, and its image factory renders the thumbnail as a GDI bitmap, which is copied into a
 * managed Bitmap and then freed. On other platforms the file is loaded with System.Drawing and
 * redrawn at a computed scale. The COM object and the GDI handle are released in finally blocks,
 * so they are freed even when a later step throws.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 系统缩略图：on Windows the Shell's IShellItemImageFactory (images, videos and any type
    /// with a thumbnail handler); elsewhere the image is decoded with System.Drawing and scaled.
    /// The result fits within width x height and keeps the aspect ratio. Failures throw.
    /// </summary>
    public static class WindowsThumbnailProvider
    {
        /// <summary>
        /// Interface id used both by the ComImport attribute and as the riid requested from
        /// SHCreateItemFromParsingName; the two must match.
        /// </summary>
        private const string IShellItemImageFactoryGuid = "bcc18b79-ba16-442f-80c4-8a59c30c463b";

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeSize
        {
            public int Width;
            public int Height;
        }

        [ComImport]
        [Guid(IShellItemImageFactoryGuid)]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemImageFactory
        {
            /// <summary>
            /// PreserveSig returns the HRESULT instead of throwing, so GetShellThumbnail has to
            /// check it itself.
            /// </summary>
            [PreserveSig]
            int GetImage([In, MarshalAs(UnmanagedType.Struct)] NativeSize size, [In] ThumbnailOptions flags, [Out] out IntPtr phbm);
        }

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into an exception, so a path the Shell
        /// cannot parse throws here.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateItemFromParsingName([MarshalAs(UnmanagedType.LPWStr)] string path, IntPtr pbc,
            ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out IShellItemImageFactory shellItem);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 获取文件缩略图
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <param name="width">最大宽度</param>
        /// <param name="height">最大高度</param>
        /// <param name="options">选项（Win8ScaleUp/ScaleUp: a smaller image is enlarged to fit）</param>
        /// <returns>缩略图，调用方负责释放</returns>
        public static Bitmap GetThumbnail(string fileName, int width, int height, ThumbnailOptions options)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return GetShellThumbnail(fileName, width, height, options);
            }
            return GetScaledImage(fileName, width, height, options);
        }

        private static Bitmap GetShellThumbnail(string fileName, int width, int height, ThumbnailOptions options)
        {
            Guid riid = new Guid(IShellItemImageFactoryGuid);
            // GetFullPath makes a relative path absolute before the Shell parses it.
            SHCreateItemFromParsingName(System.IO.Path.GetFullPath(fileName), IntPtr.Zero, ref riid, out IShellItemImageFactory factory);
            try
            {
                IntPtr hBitmap;
                int hr = factory.GetImage(new NativeSize { Width = width, Height = height }, options, out hBitmap);
                // Throws on a failing HRESULT before the try block, so DeleteObject runs only once
                // a handle has been obtained.
                Marshal.ThrowExceptionForHR(hr);
                try
                {
                    // The GDI handle must still be freed with DeleteObject after FromHbitmap; the
                    // finally block does this on both success and failure.
                    return Image.FromHbitmap(hBitmap);
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
            finally
            {
                // Releases the COM factory even when GetImage or the copy throws.
                Marshal.ReleaseComObject(factory);
            }
        }

        private static Bitmap GetScaledImage(string fileName, int width, int height, ThumbnailOptions options)
        {
            using (Image image = Image.FromFile(fileName))
            {
                // The smaller ratio wins so the whole image fits. Example: a 4000x3000 image in a
                // 200x200 box gives min(0.05, 0.0667) = 0.05, which makes it 200x150.
                double scale = Math.Min((double)width / image.Width, (double)height / image.Height);
                // Without Win8ScaleUp a small image keeps its size. Example: 100x50 in a 200x200
                // box would scale by 2 but stays 100x50.
                if (scale > 1 && (options & ThumbnailOptions.Win8ScaleUp) == 0)
                {
                    scale = 1;
                }
                // The floor of 1 keeps very thin images valid. Example: 10000x10 in 200x200 scales
                // by 0.02, so the height of 0.2 rounds to 0 and becomes 1.
                int toWidth = Math.Max(1, (int)Math.Round(image.Width * scale));
                int toHeight = Math.Max(1, (int)Math.Round(image.Height * scale));
                Bitmap bitmap = new Bitmap(toWidth, toHeight);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(image, 0, 0, toWidth, toHeight);
                }
                return bitmap;
            }
        }
    }
}
