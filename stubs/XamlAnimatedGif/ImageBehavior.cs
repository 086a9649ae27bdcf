// Stand-in for the animated-GIF library (XamlAnimatedGif / WpfAnimatedGif) that SyreBex.Gallery's
// GifImageViewer calls as ImageBehavior.SetAnimatedSource(Image, ImageSource). It plays the frames
// of the GIF decoder in a loop on Image.Source, each for its own delay (the Graphic Control
// Extension's /grctlext/Delay, in 1/100 s). Frames are shown as decoded: the library's composition
// of partial frames (offsets, disposal) is not rebuilt. Only the member the caller uses.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace XamlAnimatedGif
{
    public static class ImageBehavior
    {
        /// <summary>
        /// GIF 没有给出帧间隔时使用的间隔（浏览器的通常取值）
        /// </summary>
        private static readonly TimeSpan DefaultDelay = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// 在 Image 上显示 source；source 是多帧 GIF 时循环播放各帧
        /// </summary>
        public static void SetAnimatedSource(Image image, ImageSource source)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            // A running animation would hide a newly set source, so it is removed first.
            image.BeginAnimation(Image.SourceProperty, null);
            image.Source = source;

            BitmapDecoder decoder = (source as BitmapFrame)?.Decoder;
            if (decoder == null || decoder.Frames.Count < 2)
            {
                return;
            }

            ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames();
            TimeSpan time = TimeSpan.Zero;
            foreach (BitmapFrame frame in decoder.Frames)
            {
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, KeyTime.FromTimeSpan(time)));
                time += GetDelay(frame);
            }

            animation.Duration = time;
            animation.RepeatBehavior = RepeatBehavior.Forever;
            image.BeginAnimation(Image.SourceProperty, animation);
        }

        private static TimeSpan GetDelay(BitmapFrame frame)
        {
            try
            {
                object delay = (frame.Metadata as BitmapMetadata)?.GetQuery("/grctlext/Delay");
                if (delay is ushort hundredths && hundredths > 0)
                {
                    return TimeSpan.FromMilliseconds(hundredths * 10);
                }
            }
            catch (NotSupportedException)
            {
            }
            catch (ArgumentException)
            {
            }

            return DefaultDelay;
        }
    }
}
