/*
 * Holds the bindable state for a storage display: overall visibility, used and total storage as
 * longs, and loading and user-space visibilities.
 */
using SyreBex.Common.Mvvm;
using System.Windows;

namespace SyreBex.Model
{
    public class UserSpaceModel : BindableBase
    {
        private Visibility _IsShow = Visibility.Collapsed;
        public Visibility IsShow
        {
            get { return _IsShow; }
            set
            {
                // IsShow, UserSpace and AllStorage assign their field and then always call
                // OnPropertyChanged with a literal name. The last two properties go through
                // SetProperty instead.
                _IsShow = value;
                OnPropertyChanged("IsShow");
            }
        }
        /// <summary>
        /// Stored as a long while UserSpace.usedSpace and allStorage are doubles. Assigning from
        /// those needs an explicit cast, which drops any fractional part, so 1.9 becomes 1.
        /// </summary>
        private long _UserSpace;
        public long UserSpace
        {
            get { return _UserSpace; }
            set
            {
                _UserSpace = value;
                OnPropertyChanged("UserSpace");
            }
        }
        private long _AllStorage;
        public long AllStorage
        {
            get
            {
                return _AllStorage;
            }
            set
            {
                _AllStorage = value;
                OnPropertyChanged("AllStorage");
            }
        }

        private Visibility _showLoading = Visibility.Collapsed;

        public Visibility ShowLoading
        {
            get { return _showLoading; }
            set
            {
                SetProperty(ref _showLoading, value);
            }
        }

        /// <summary>
        /// Has no initializer, so it starts Visible (the enum's zero value), while IsShow and
        /// ShowLoading start Collapsed.
        /// </summary>
        private Visibility _showUserSpace;

        public Visibility ShowUserSpace
        {
            get { return _showUserSpace; }
            set { SetProperty(ref _showUserSpace, value); }
        }



    }

}
