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
                var rect = GetCutRect(image.PixelWidth, image.PixelHeight, width, height);
                var cropped = new CroppedBitmap(image, new Int32Rect(rect.X, rect.Y, rect.Width, rect.Height));
                var scaled = new TransformedBitmap(cropped, new ScaleTransform((double)width / rect.Width, (double)height / rect.Height));
                scaled.Freeze();
                return scaled;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                return null;
            }
        }

        /// <summary>
        /// 源图（sourceWidth × sourceHeight 像素）中居中、宽高比为 width:height 的最大区域。
        /// 源图更宽时裁去左右两侧，更高时裁去上下两侧；宽高至少 1 像素
        /// </summary>
        public static (int X, int Y, int Width, int Height) GetCutRect(int sourceWidth, int sourceHeight, int width, int height)
        {
            long cutWidth = sourceWidth;
            long cutHeight = sourceHeight;
            if ((long)sourceWidth * height > (long)sourceHeight * width)
            {
                cutWidth = (long)sourceHeight * width / height;
            }
            else
            {
                cutHeight = (long)sourceWidth * height / width;
            }
            cutWidth = Math.Max(1, cutWidth);
            cutHeight = Math.Max(1, cutHeight);
            return ((int)(sourceWidth - cutWidth) / 2, (int)(sourceHeight - cutHeight) / 2, (int)cutWidth, (int)cutHeight);
        }
    }
}
