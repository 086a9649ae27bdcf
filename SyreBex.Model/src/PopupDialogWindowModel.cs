/*
 * Holds the bindable state for a popup dialog: title, message, button set, an icon geometry with
 * its colour, and a loading flag. The icon and colour are looked up from application resources
 * when the object is constructed, so they default to the resources under the keys
 * "Svg_Transfer_Success" and "SuccessColor".
 */
using SyreBex.Common.Mvvm;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Model
{
    public class PopupDialogWindowModel : BindableBase
    {
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        private MessageBoxButton _buttonOption;

        public MessageBoxButton ButtonOption
        {
            get { return _buttonOption; }
            set
            {
              this.SetProperty(ref _buttonOption, value);
            }
        }

        /// <summary>
        /// Reads Application.Current at construction, so creating this model without a running WPF
        /// application fails. FindResource throws if the key is missing, and the "as" cast yields
        /// null if the resource is not a Geometry.
        /// </summary>
        private Geometry _messageImageSource = Application.Current.FindResource("Svg_Transfer_Success") as Geometry;
        public Geometry MessageImageSource
        {
            get { return _messageImageSource; }
            set
            {
                this.SetProperty(ref _messageImageSource, value);
            }
        }

        /// <summary>
        /// Follows the same lookup rules as the icon: FindResource throws on a missing key, and the
        /// "as" cast yields null if the resource is not a SolidColorBrush.
        /// </summary>
        private SolidColorBrush _iconColor = Application.Current.FindResource("SuccessColor") as SolidColorBrush;
        public SolidColorBrush IconColor
        {
            get { return _iconColor; }
            set { SetProperty(ref _iconColor, value); }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
    }
}
