/*
 * Shows the About dialog; the window binds to its own view model and turns that model's error
 * callbacks into error popups owned by this window.
 */
using SyreBex.Controls;
using SyreBex.ViewModel;

namespace SyreBex
{
    public partial class AboutWindow : CommonWindow
    {
        AboutWindowViewModel _viewModel;

        public AboutWindow()
        {
            InitializeComponent();
            _viewModel= new AboutWindowViewModel();
            _viewModel.ShowErrorAction += _viewModel_ShowErrorAction;
            DataContext = _viewModel;
        }

        private void _viewModel_ShowErrorAction(string errorMsg)
        {
            PopupDialogHelper.MessageError(this, errorMsg);
        }
    }
}
