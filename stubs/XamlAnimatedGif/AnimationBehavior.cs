// Stand-in for XamlAnimatedGif's AnimationBehavior, which the client's sync-disk guide windows (SyreBex
// OpenSyncDisk, OpenRalvaNiaSyncWindow) use in XAML: the SourceUri attached property on an Image
// and the attached Loaded and Error events. The GIF is played through ImageBehavior. Only the
// members the callers use.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace XamlAnimatedGif
{
    public static class AnimationBehavior
    {
        public static readonly DependencyProperty SourceUriProperty =
            DependencyProperty.RegisterAttached("SourceUri", typeof(Uri), typeof(AnimationBehavior),
                new PropertyMetadata(null, SourceUriChanged));

        public static Uri GetSourceUri(DependencyObject obj)
        {
            return (Uri)obj.GetValue(SourceUriProperty);
        }

        public static void SetSourceUri(DependencyObject obj, Uri value)
        {
            obj.SetValue(SourceUriProperty, value);
        }

        /// <summary>
        /// 动图已载入并开始播放
        /// </summary>
        public static readonly RoutedEvent LoadedEvent =
            EventManager.RegisterRoutedEvent("Loaded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AnimationBehavior));

        public static void AddLoadedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.AddHandler(LoadedEvent, handler);
        }

        public static void RemoveLoadedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.RemoveHandler(LoadedEvent, handler);
        }

        /// <summary>
        /// 动图无法载入
        /// </summary>
        public static readonly RoutedEvent ErrorEvent =
            EventManager.RegisterRoutedEvent("Error", RoutingStrategy.Bubble, typeof(AnimationErrorEventHandler), typeof(AnimationBehavior));

        public static void AddErrorHandler(DependencyObject d, AnimationErrorEventHandler handler)
        {
            (d as UIElement)?.AddHandler(ErrorEvent, handler);
        }

        public static void RemoveErrorHandler(DependencyObject d, AnimationErrorEventHandler handler)
        {
            (d as UIElement)?.RemoveHandler(ErrorEvent, handler);
        }

        private static void SourceUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Image image = d as Image;
            Uri uri = e.NewValue as Uri;
            if (image == null || uri == null)
            {
                return;
            }
            try
            {
                // The GIF is decoded synchronously while the property changes, and Loaded or Error
                // is raised before this returns, unlike XamlAnimatedGif, which loads the source
                // asynchronously.
                ImageBehavior.SetAnimatedSource(image, BitmapFrame.Create(uri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad));
                image.RaiseEvent(new RoutedEventArgs(LoadedEvent, image));
            }
            catch (Exception ex)
            {
                image.RaiseEvent(new AnimationErrorEventArgs(image, ex));
            }
        }
    }

    public delegate void AnimationErrorEventHandler(DependencyObject d, AnimationErrorEventArgs e);

    public class AnimationErrorEventArgs : RoutedEventArgs
    {
        public AnimationErrorEventArgs(object source, Exception exception)
            : base(AnimationBehavior.ErrorEvent, source)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((AnimationErrorEventHandler)genericHandler)((DependencyObject)genericTarget, this);
        }
    }
}
