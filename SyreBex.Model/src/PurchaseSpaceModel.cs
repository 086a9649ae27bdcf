/*
 * Adds a notified Title to the shared login-page state for the space purchase view.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    public class PurchaseSpaceModel : BaseLoginModel
    {
        private string _title;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
    }
}
