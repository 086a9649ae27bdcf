/*
 * Shows the automatic-login window, which its view model closes through CloseAction. The
 * constructor sets IsAppearAutomaticLoginWindow to true before InitializeComponent, so the flag
 * records that the window was opened.
 */
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.ViewModel;
using SyreBex.ViewModel.Login;

namespace SyreBex
{
    /// <summary>
    /// Interaction logic for AutomaticLoginWindow.xaml
    /// </summary>
    public partial class AutomaticLoginWindow : CommonWindow
    {
        private readonly AutomaticLoginWindowViewModel _viewModel;

        public AutomaticLoginWindow()
        {
            _viewModel = new AutomaticLoginWindowViewModel();
            _viewModel.CloseAction += _viewModel_CloseAction;
            DataContext = _viewModel;
            ShareData.UserPropertiesShow.IsAppearAutomaticLoginWindow = true;
            InitializeComponent();
        }

        private void _viewModel_CloseAction()
        {
            Close();
        }
       
    }
}
