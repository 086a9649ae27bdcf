/*
 * Backs a two-button dialog: Cancel raises CloseRequest with Method "Closed", and OK raises the
 * same close request and then asks the application to show the purchase-space window.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Global;

namespace SyreBex.ViewModel
{
    public class CustomDialogViewModel
    {
        public RelayCommand OkCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public InteractionRequest<Notification> CloseRequest { get; private set; }
        public InteractionRequest<Notification> PopupRequest { get; private set; }

        public CustomDialogViewModel()
        {
            OkCommand = new RelayCommand(Ok_Button_Click);
            CancelCommand = new RelayCommand(Cancel_Button_Click);
            CloseRequest = new InteractionRequest<Notification>();
            PopupRequest = new InteractionRequest<Notification>();
        }

        private void Cancel_Button_Click()
        {
            CloseRequest.Raise(new Notification { Method = "Closed" });
        }
        private void Ok_Button_Click()
        {
            // The close request is raised before the purchase window is opened.
            CloseRequest.Raise(new Notification { Method = "Closed" });
            AppManager.Instance.App.ShowPurchaseSpaceWindow();
        }
    }
}
