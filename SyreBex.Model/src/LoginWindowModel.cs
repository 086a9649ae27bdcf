/*
 * Adds a nullable auto-login flag to the shared login state; null stays distinct from false, and
 * every assignment notifies.
 */
namespace SyreBex.Model
{
    public class LoginWindowModel : BaseLoginModel
    {
        private bool? _isAutoLogin;

        public bool? IsAutoLogin
        {
            get { return _isAutoLogin; }
            set
            {
                _isAutoLogin = value;
                OnPropertyChanged("IsAutoLogin");
            }
        }
    }
}
