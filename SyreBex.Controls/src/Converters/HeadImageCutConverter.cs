/*
 * Produces a background image by cropping the centre of the avatar to the target's aspect ratio
 * and scaling the crop to the exact target size. The shared Instance holds no state, and any
 * failure is logged and turned into null.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SyreBex.Utils.Helpers;

namespace SyreBex.Controls.Converters
{
    /// <summary>
    /// 头像背景图：从头像中间裁出与目标同宽高比的区域，再缩放到目标大小
    /// </summary>
    public class HeadImageCutConverter
    {
        public static readonly HeadImageCutConverter Instance = new HeadImageCutConverter();

        /// <summary>
        /// 裁剪并缩放，image 为 null 或出错时返回 null
        /// </summary>
        /// <param name="image">头像</param>
        /// <param name="width">目标宽度</param>
        /// <param name="height">目标高度</param>
        public BitmapSource CutImage(BitmapImage image, int width, int height)
        {
            if (image == null || width <= 0 || height <= 0)
            {
                return null;
            }
            try
            {
                // 源图更宽时裁去左右两侧，更高时裁去上下两侧；宽高至少 1 像素
                long cutWidth = image.PixelWidth;
                long cutHeight = image.PixelHeight;
                // The aspect ratios are compared by cross-multiplying in long, which avoids both
                // division and int overflow. Example: a 400x300 source and a 100x100 target give
                // 40000 > 30000, so cutWidth = 300*100/100 = 300; the crop is 300x300 at x 50, y
                // 0, scaled by 1/3.
                if ((long)image.PixelWidth * height > (long)image.PixelHeight * width)
                {
                    cutWidth = (long)image.PixelHeight * width / height;
                }
                else
                {
                    cutHeight = (long)image.PixelWidth * height / width;
                }
                cutWidth = Math.Max(1, cutWidth);
                cutHeight = Math.Max(1, cutHeight);
                var cropped = new CroppedBitmap(image, new Int32Rect((int)(image.PixelWidth - cutWidth) / 2, (int)(image.PixelHeight - cutHeight) / 2, (int)cutWidth, (int)cutHeight));
                var scaled = new TransformedBitmap(cropped, new ScaleTransform((double)width / cutWidth, (double)height / cutHeight));
                // Frozen so that the bitmap can be used from threads other than the one that built
                // it.
                scaled.Freeze();
                return scaled;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                return null;
            }
        }
    }
}
