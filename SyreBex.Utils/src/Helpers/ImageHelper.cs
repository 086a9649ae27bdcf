/*
 * Turns a WPF image source into a GDI+ bitmap by copying its raw pixels, and saves an image source
 * to disk through that conversion.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SyreBex.Utils.Helpers
{
    public static class ImageHelper
    {
        public static Bitmap ImageSourceToBitmap(System.Windows.Media.ImageSource imageSource)
        {
            // The cast throws InvalidCastException when the source is not a BitmapSource, for
            // example a DrawingImage.
            var srcBitmap = (System.Windows.Media.Imaging.BitmapSource)imageSource;
            var dstBitmap = new Bitmap(srcBitmap.PixelWidth, srcBitmap.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            var bitmap = dstBitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, dstBitmap.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            // Int32Rect.Empty copies the whole image. The buffer size is rows times stride, so 100
            // rows at a stride of 400 give 40000 bytes.
            srcBitmap.CopyPixels(System.Windows.Int32Rect.Empty, bitmap.Scan0, (bitmap.Height * bitmap.Stride), bitmap.Stride);
            dstBitmap.UnlockBits(bitmap);
            return dstBitmap;
        }

        public static void SaveImageSource(System.Windows.Media.ImageSource imageSource, string path)
        {
            ImageSourceToBitmap(imageSource).Save(path);
        }
    }
}
