/*
 * Holds the bindable state for a message box window: title, message text, the button set, an icon
 * image, visibility and default flags for each button, button captions, the OK button colour and
 * the title bar visibility. Each setter passes its backing field by ref to the base class's
 * SetProperty. Fields without an initializer start at their type's default value, which decides
 * what shows before anything is set.
 */
using SyreBex.Common.Mvvm;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Model
{
    public class MessageBoxWindowModel : BindableBase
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

        /// <summary>
        /// MessageBoxButton.OK is the enum's zero value, so a new instance reports OK until
        /// ButtonOption is assigned.
        /// </summary>
        private MessageBoxButton _buttonOption;

        public MessageBoxButton ButtonOption
        {
            get { return _buttonOption; }
            set
            {
                SetProperty(ref _buttonOption, value);
            }
        }


        private ImageSource _messageImageSource;
        public ImageSource MessageImageSource
        {
            get { return _messageImageSource; }
            set
            {
                SetProperty(ref _messageImageSource, value);
            }
        }

        /// <summary>
        /// Visibility.Visible is the enum's zero value. This field, the Cancel and OK fields below
        /// and _showTitleBar therefore start Visible, unlike the close-button and check fields,
        /// which start Collapsed.
        /// </summary>
        private Visibility _yesNoVisibility;
        public Visibility YesNoVisibility
        {
            get { return _yesNoVisibility; }
            set
            {
                SetProperty(ref _yesNoVisibility, value);
            }
        }

        private Visibility _cancelVisibility;
        public Visibility CancelVisibility
        {
            get { return _cancelVisibility; }
            set
            {
                SetProperty(ref _cancelVisibility, value);
            }
        }

        private Visibility _okVisibility;
        public Visibility OkVisibility
        {
            get { return _okVisibility; }
            set
            {
                SetProperty(ref _okVisibility, value);
            }
        }

        /// <summary>
        /// The three default-button flags all start false, and nothing here keeps more than one of
        /// them from being true at once.
        /// </summary>
        private bool _isYesDefault;
        public bool IsYesDefault
        {
            get { return _isYesDefault; }
            set
            {
                SetProperty(ref _isYesDefault, value);
            }
        }

        private bool _isNoDefault;
        public bool IsNoDefault
        {
            get { return _isNoDefault; }
            set
            {
                SetProperty(ref _isNoDefault, value);
            }
        }

        private bool _isCancelDefault;
        public bool IsCancelDefault
        {
            get { return _isCancelDefault; }
            set
            {
                SetProperty(ref _isCancelDefault, value);
            }
        }

        private string _btnOKContent;
        public string BtnOKContent
        {
            get { return _btnOKContent; }
            set
            {
                SetProperty(ref _btnOKContent, value);
            }
        }

        private string _btnCancelContent;
        public string BtnCancelContent
        {
            get { return _btnCancelContent; }
            set
            {
                SetProperty(ref _btnCancelContent, value);
            }
        }

        /// <summary>
        /// Starts Collapsed, so the close button stays hidden unless a caller sets it to Visible.
        /// </summary>
        private Visibility _btnCloseVisibility = Visibility.Collapsed;

        public Visibility BtnCloseVisibility
        {
            get { return _btnCloseVisibility; }
            set { SetProperty(ref _btnCloseVisibility, value); }
        }


        private Visibility _checkVisibility = Visibility.Collapsed;

        public Visibility CheckVisibility
        {
            get { return _checkVisibility; }
            set { SetProperty(ref _checkVisibility, value); }
        }

        /// <summary>
        /// Built once per instance by parsing the hex string with BrushConverter. The "as Brush"
        /// cast yields null if the converter returns anything other than a Brush.
        /// </summary>
        private Brush _okButtonColor = new BrushConverter().ConvertFromString("#007DFF") as Brush;
        public Brush OkButtonColor
        {
            get { return _okButtonColor; }
            set { SetProperty(ref _okButtonColor, value); }
        }

        /// <summary>
        /// Has no initializer, so it defaults to Visible (the enum's zero value) and the title bar
        /// shows unless it is turned off.
        /// </summary>
        private Visibility _showTitleBar;

        public Visibility ShowTitleBar
        {
            get { return _showTitleBar; }
            set { SetProperty(ref _showTitleBar , value); }
        }

    }
}
