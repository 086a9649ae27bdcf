/*
 * A WPF user control that exposes a title string, a details string and an image as dependency
 * properties, so XAML can bind or style them; each CLR property only wraps GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace InstallCloud
{
    /// <summary>
    /// 安装程序(InstallProgram)用户控件
    /// </summary>
    public partial class InstallProgramUserControl : UserControl
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public InstallProgramUserControl()
        {
            // The dependency properties are static fields, so they are registered before this
            // constructor loads the control's XAML content.
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// 安装说明
        /// </summary>
        public static readonly DependencyProperty PropertyInstallDetailsTextProperty =
         DependencyProperty.Register("PropertyInstallDetailsText", typeof(string), typeof(InstallProgramUserControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 安装程序(InstallProgram)说明文本
        /// </summary>
        public string PropertyInstallDetailsText
        {
            get
            {
                // Returns the effective value from the property system, which can come from a
                // binding, a style or the registered default of an empty string.
                return (string)GetValue(PropertyInstallDetailsTextProperty);
            }

            set
            {
                // XAML bindings set the dependency property directly and bypass this setter, so
                // logic added here would not run for them.
                SetValue(PropertyInstallDetailsTextProperty, value);
            }
        }

        /// <summary>
        /// 安装程序图片
        /// </summary>
        public static readonly DependencyProperty PropertyInstallImageProperty =
         DependencyProperty.Register("PropertyInstallImage", typeof(ImageSource), typeof(InstallProgramUserControl), new PropertyMetadata(null));

        /// <summary>
        /// 安装程序(InstallProgram)图片
        /// </summary>
        public ImageSource PropertyInstallImage
        {
            get
            {
                // Returns null until a value is set, because the registered default is null.
                return (ImageSource)GetValue(PropertyInstallImageProperty);
            }

            set
            {
                SetValue(PropertyInstallImageProperty, value);
            }
        }

        /// <summary>
        /// 安装程序(InstallProgram)标题名称
        /// </summary>  
        public static readonly DependencyProperty PropertyInstallTextProperty =
         DependencyProperty.Register("PropertyInstallText", typeof(string), typeof(InstallProgramUserControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 安装程序(InstallProgram)标题文本
        /// </summary>
        public string PropertyInstallText
        {
            get
            {
                // Defaults to an empty string rather than null, like the details text.
                return (string)GetValue(PropertyInstallTextProperty);
            }

            set
            {
                SetValue(PropertyInstallTextProperty, value);
            }
        }    
    }

}
