/*
 * Dialog window that builds its view model by name and binds to it. It closes itself when the
 * model's CloseRequest is raised; a model without a CloseRequest usable as IInteractionRequest
 * throws during construction.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Controls
{
    /// <summary>
    /// 云空间不足、购买空间的提示。视图模型为 SyreBex.ViewModel.CustomDialogViewModel（013），其 CloseRequest 关闭本窗口
    /// </summary>
    public partial class CustomDialog : CommonWindow
    {
        public CustomDialog()
        {
            InitializeComponent();
            dynamic viewModel = ViewModelFactory.Create("CustomDialogViewModel");
            IInteractionRequest closeRequest = viewModel.CloseRequest;
            closeRequest.Raised += (sender, e) => Close();
            DataContext = viewModel;
        }
    }
}
