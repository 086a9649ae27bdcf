/*
 * Holds three link strings for agreement and privacy pages as bindable properties, and each setter
 * goes through SetProperty from BindableBase.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    public class AgreementModel : BindableBase
    {
        private string _userAgreelink;
        private string _secretstatementLink;
        private string _customerSecretLink;

        /// <summary>
        /// Each link is null until assigned, and nothing here checks that the text is a valid
        /// address.
        /// </summary>
        public string UserAgreelink
        {
            get { return _userAgreelink; }
            set { SetProperty(ref _userAgreelink, value); }
        }
        public string SecretstatementLink
        {
            get { return _secretstatementLink; }
            set { SetProperty(ref _secretstatementLink, value); }
        }

        public string CustomerSecretLink
        {
            get { return _customerSecretLink; }
            set { SetProperty(ref _customerSecretLink, value); }
        }
    }
}
