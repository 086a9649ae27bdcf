/*
 * An Image whose Source is recomputed from a file path whenever the path, default image, loading
 * image or error length changes. LoadImage checks four outcomes in order: nothing, the loading
 * image, the default image, or the decoded file. Any exception also yields the default image and
 * is logged. UniqueId has no change callback, so setting it never reloads.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SyreBex.Utils.Helpers;

namespace SyreBex.Controls
{
    /// <summary>
    /// 相册缩略图：没有路径时不显示；文件尚不存在时显示 LoadingImage；文件长度等于 ErrorImageSourceByteLength（损坏图的长度）
    /// 或无法解码时显示 DefaultImage；否则显示 MyImageSource 指向的图片（读入内存，不占用文件）
    /// </summary>
    public class PictureControl : Image
    {
        #region 依赖属性

        /// <summary>
        /// Every property registered with OnImageChanged reloads on change, so the shown source
        /// follows whichever was set last; setting DefaultImage after a failed load swaps the shown
        /// error picture.
        /// </summary>
        public static readonly DependencyProperty MyImageSourceProperty =
            DependencyProperty.Register("MyImageSource", typeof(string), typeof(PictureControl), new PropertyMetadata(null, OnImageChanged));

        /// <summary>
        /// 图片文件路径
        /// </summary>
        public string MyImageSource
        {
            get { return (string)GetValue(MyImageSourceProperty); }
            set { SetValue(MyImageSourceProperty, value); }
        }

        public static readonly DependencyProperty DefaultImageProperty =
            DependencyProperty.Register("DefaultImage", typeof(ImageSource), typeof(PictureControl), new PropertyMetadata(null, OnImageChanged));

        /// <summary>
        /// 出错时的图片
        /// </summary>
        public ImageSource DefaultImage
        {
            get { return (ImageSource)GetValue(DefaultImageProperty); }
            set { SetValue(DefaultImageProperty, value); }
        }

        public static readonly DependencyProperty LoadingImageProperty =
            DependencyProperty.Register("LoadingImage", typeof(ImageSource), typeof(PictureControl), new PropertyMetadata(null, OnImageChanged));

        /// <summary>
        /// 加载中的图片
        /// </summary>
        public ImageSource LoadingImage
        {
            get { return (ImageSource)GetValue(LoadingImageProperty); }
            set { SetValue(LoadingImageProperty, value); }
        }

        public static readonly DependencyProperty UniqueIdProperty =
            DependencyProperty.Register("UniqueId", typeof(string), typeof(PictureControl), new PropertyMetadata(null));

        /// <summary>
        /// 图片的唯一标识
        /// </summary>
        public string UniqueId
        {
            get { return (string)GetValue(UniqueIdProperty); }
            set { SetValue(UniqueIdProperty, value); }
        }

        /// <summary>
        /// Defaults to 0; zero-length files are already caught separately, so the default adds no
        /// extra case.
        /// </summary>
        public static readonly DependencyProperty ErrorImageSourceByteLengthProperty =
            DependencyProperty.Register("ErrorImageSourceByteLength", typeof(long), typeof(PictureControl), new PropertyMetadata(0L, OnImageChanged));

        /// <summary>
        /// 损坏图片文件的字节数，0 表示不比较
        /// </summary>
        public long ErrorImageSourceByteLength
        {
            get { return (long)GetValue(ErrorImageSourceByteLengthProperty); }
            set { SetValue(ErrorImageSourceByteLengthProperty, value); }
        }

        #endregion

        /// <summary>
        /// Static callback shared by the reloading properties; it only forwards to the instance.
        /// </summary>
        private static void OnImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PictureControl)d).LoadImage();
        }

        private void LoadImage()
        {
            string path = MyImageSource;
            try
            {
                // No path: nothing is drawn, so what lies beneath (the gallery's own thumbnail)
                // shows through.
                if (string.IsNullOrEmpty(path))
                {
                    Source = null;
                    return;
                }
                // Nothing here watches the file, so the loading image stays until some property
                // changes and triggers another load.
                if (!File.Exists(path))
                {
                    Source = LoadingImage;
                    return;
                }
                long length = new FileInfo(path).Length;
                // Such files are not decoded; for example, with the length set to 1234 a 1234-byte
                // file shows DefaultImage.
                if (length == 0 || length == ErrorImageSourceByteLength)
                {
                    Source = DefaultImage;
                    return;
                }
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole file during EndInit, so the file is not held open
                // afterwards and decode errors surface here, inside the try.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // With UriKind.Absolute a relative path throws UriFormatException, which the catch
                // turns into DefaultImage.
                bitmap.UriSource = new Uri(path, UriKind.Absolute);
                bitmap.EndInit();
                // Freezing makes the bitmap read-only and usable from other threads.
                bitmap.Freeze();
                Source = bitmap;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[PictureControl] " + path + " " + ex.Message);
                Source = DefaultImage;
            }
        }
    }
}
