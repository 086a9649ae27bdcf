/*
 * Base window whose constructor applies one shared style. The style is loaded from a resource
 * dictionary on the first construction and cached in a static field for every later window. The
 * two brush properties are plain dependency properties with null defaults, for that style to read.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Controls
{
    /// <summary>
    /// 主窗体类窗口（主界面、登录、托盘、购买空间等）的基类。样式（Themes/BaseWindow.xaml）在内容后面画 32 像素高的标题栏：
    /// 左侧背景 WindowLeftTitleBrush，下边分隔线 WindowTitleSpliterBorderBrush
    /// </summary>
    public class BaseWindow : Window
    {
        /// <summary>
        /// Set once, by the first BaseWindow built; later instances reuse the same Style object
        /// instead of reloading the dictionary.
        /// </summary>
        private static Style _baseWindowStyle;

        public BaseWindow()
        {
            if (_baseWindowStyle == null)
            {
                var dictionary = (ResourceDictionary)Application.LoadComponent(new Uri("/RalvaNia.Controls;component/Themes/BaseWindow.xaml", UriKind.Relative));
                _baseWindowStyle = (Style)dictionary["BaseWindowStyle"];
            }
            // Assigned inside the base constructor, so a Style that a derived window sets in its
            // XAML or code afterwards still replaces it.
            Style = _baseWindowStyle;
        }

        #region 依赖属性

        public static readonly DependencyProperty WindowLeftTitleBrushProperty =
            DependencyProperty.Register("WindowLeftTitleBrush", typeof(Brush), typeof(BaseWindow), new PropertyMetadata(null));

        /// <summary>
        /// 标题栏背景
        /// </summary>
        public Brush WindowLeftTitleBrush
        {
            get { return (Brush)GetValue(WindowLeftTitleBrushProperty); }
            set { SetValue(WindowLeftTitleBrushProperty, value); }
        }

        public static readonly DependencyProperty WindowTitleSpliterBorderBrushProperty =
            DependencyProperty.Register("WindowTitleSpliterBorderBrush", typeof(Brush), typeof(BaseWindow), new PropertyMetadata(null));

        /// <summary>
        /// 标题栏与内容之间的分隔线颜色，null 时不画
        /// </summary>
        public Brush WindowTitleSpliterBorderBrush
        {
            get { return (Brush)GetValue(WindowTitleSpliterBorderBrushProperty); }
            set { SetValue(WindowTitleSpliterBorderBrushProperty, value); }
        }

        #endregion
    }
}
