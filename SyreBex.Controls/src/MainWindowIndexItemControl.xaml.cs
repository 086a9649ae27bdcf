/*
 * Home page tile. Title, PageType and Command come from dependency properties that its host sets,
 * while the spinner state lives in a view model the tile creates for itself. A click shows the
 * spinner and runs the command with the tile's PageType.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyreBex.Common.Enum;

namespace SyreBex.Controls
{
    /// <summary>
    /// 首页的一个模块磁贴：点击时显示转圈并以 PageType 执行 Command
    /// </summary>
    public partial class MainWindowIndexItemControl : UserControl
    {
        /// <summary>
        /// 磁贴状态，主界面收起转圈时直接设置
        /// </summary>
        public MainWindowIndexItemViewModel _viewModel;

        public MainWindowIndexItemControl()
        {
            InitializeComponent();
            _viewModel = new MainWindowIndexItemViewModel();
            // Set on the inner root element rather than on the control. The control's own
            // DataContext therefore stays inherited, and the host's bindings to Title, PageType
            // and Command still resolve against the host's data.
            root.DataContext = _viewModel;
        }

        #region 依赖属性

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(MainWindowIndexItemControl), new PropertyMetadata(null));

        /// <summary>
        /// 模块名称
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Defaults to Home, so a tile with no PageType set runs its command with Home.
        /// </summary>
        public static readonly DependencyProperty PageTypeProperty =
            DependencyProperty.Register("PageType", typeof(PageType), typeof(MainWindowIndexItemControl), new PropertyMetadata(PageType.Home));

        /// <summary>
        /// 点击后打开的模块
        /// </summary>
        public PageType PageType
        {
            get { return (PageType)GetValue(PageTypeProperty); }
            set { SetValue(PageTypeProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(MainWindowIndexItemControl), new PropertyMetadata(null));

        /// <summary>
        /// 以 PageType 为参数执行的命令
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        #endregion

        private void Root_Click(object sender, RoutedEventArgs e)
        {
            // If the command is missing or refuses this PageType, the spinner stays hidden and
            // nothing runs.
            if (Command == null || !Command.CanExecute(PageType))
            {
                return;
            }
            // The spinner stays visible until something outside sets LoadingVisibility back; this
            // control never hides it.
            _viewModel.LoadingVisibility = Visibility.Visible;
            Command.Execute(PageType);
        }
    }
}
