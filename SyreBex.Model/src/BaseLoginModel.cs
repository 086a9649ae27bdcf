/*
 * Shared bindable state for login-style and web-backed windows: the page address, loading and
 * browser visibility, an error notice, a loading message, the user name and a refresh indicator.
 * Setters assign the field and then call OnPropertyChanged with the property name as a string
 * literal, so every assignment notifies without comparing against the old value. Two defaults are
 * read from application resources when an instance is created.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Utils.Helpers;
using System.Windows;

namespace SyreBex.Model
{
    public class BaseLoginModel : BindableBase
    {
        private string _url;

        /// <summary>
        /// _waitVisibility has no initializer, so it starts as Visibility.Visible, the enum's zero
        /// value, unlike the other visibility fields.
        /// </summary>
        private Visibility _waitVisibility;

        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                // The literal must match the property name; renaming the property without editing
                // the string leaves bindings without updates.
                OnPropertyChanged("Url");
            }
        }

        public Visibility ShowInterMessage
        {
            get { return _ShowInterMessage; }
            set
            {
                _ShowInterMessage = value;
                OnPropertyChanged("ShowInterMessage");
            }
        }

        public string Error_Notice
        {
            get { return _Error_Notice; }
            set
            {
                _Error_Notice = value;
                OnPropertyChanged("Error_Notice");
            }
        }

        public bool CanClick
        {
            get { return _canClick; }
            set
            {
                _canClick = value;
                OnPropertyChanged("CanClick");
            }
        }
        /// <summary>
        /// 加载控制
        /// </summary>
        public Visibility WaitVisibility
        {
            get { return _waitVisibility; }
            set
            {
                _waitVisibility = value;
                OnPropertyChanged("WaitVisibility");
            }
        }        

        /// <summary>
        /// 浏览器显示控制
        /// </summary>
        public Visibility BrowserVisibility
        {
            get { return _browserVisibility; }
            set
            {
                _browserVisibility = value;
                OnPropertyChanged("BrowserVisibility");
            }
        }

        public string LoadingMessage
        {
            get { return _loadingmessage; }
            set
            {
                _loadingmessage = value;
                OnPropertyChanged("LoadingMessage");
            }
        }

        private Visibility _ShowInterMessage = Visibility.Collapsed;
        /// <summary>
        /// These two initializers run during construction and call
        /// Application.Current.FindResource, so an instance can only be created while a WPF
        /// Application is running with the keys PostSkipErrorNotice and IsLoading defined;
        /// FindResource throws when a key is missing.
        /// </summary>
        private string _Error_Notice = Application.Current.FindResource("PostSkipErrorNotice").ToString();
        private bool _canClick = true;
        /// <summary>
        /// The browser starts Hidden, which still reserves layout space, while the inter-message
        /// and refresh indicators start Collapsed.
        /// </summary>
        private Visibility _browserVisibility = Visibility.Hidden;
        private string _loadingmessage = Application.Current.FindResource("IsLoading").ToString();
        /// <summary>
        /// 用户名
        /// </summary>
        private string _userName;
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        private Visibility _RefreshLoading = Visibility.Collapsed;
        public Visibility RefreshLoading
        {
            get { return _RefreshLoading; }
            set
            {
                _RefreshLoading = value;
                OnPropertyChanged("RefreshLoading");
            }
        }
    }
}
