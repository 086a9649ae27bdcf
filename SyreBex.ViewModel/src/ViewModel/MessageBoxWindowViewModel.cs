/*
 * Backs a custom message box window. The constructor copies the caption, text, button labels and
 * visibilities into a MessageBoxWindowModel, collapses the buttons that the chosen
 * MessageBoxButton does not use, and turns the MessageBoxImage into a WPF image. Each click
 * command records a MessageBoxResult and then raises CloseWindowAction, so a subscriber can close
 * the window. Escape picks the option's fallback answer and closes, while Close only fills in that
 * same fallback if Result is still None. The remind-later checkbox starts from the shared user
 * properties in ShareData and writes each change to a separate shared field.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace SyreBex.ViewModel
{
    public class MessageBoxWindowViewModel : BindableBase
    {
        /// <summary>
        /// Frees the GDI bitmap handle created in ToImageSource; SetLastError lets the
        /// Win32Exception thrown there carry the failure code.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Creates only an empty model: every command property stays null, so bound buttons have
        /// nothing to run.
        /// </summary>
        public MessageBoxWindowViewModel()
        {
            Model = new MessageBoxWindowModel();
        }

        /// <summary>
        /// The _closeRemindLater field initializer has already run before this body, so both
        /// constructors share that starting value.
        /// </summary>
        public MessageBoxWindowViewModel(string title,
            string message,
            MessageBoxImage image,
            MessageBoxButton buttonOption,
            string btnOKContent,
            string btnCancelContent,
            Visibility btnCloseVisibility,
            Visibility checkVisibility)
        {
            Model = new MessageBoxWindowModel();
            ClickOkCommand = new RelayCommand(ClickOk);
            ClickYesCommand = new RelayCommand(ClickYes);
            ClickNoCommand = new RelayCommand(ClickNo);
            ClickCancelCommand = new RelayCommand(ClickCancel);
            EscapeCommand = new RelayCommand(Escape);
            CloseCommand = new RelayCommand(Close);
            MessageBoxCloseCommand = new RelayCommand(MessageBoxClose);
            this.Model.Title = title;
            this.Model.Message = message;
            this.Model.ButtonOption = buttonOption;
            this.Model.BtnOKContent = btnOKContent;
            this.Model.BtnCancelContent = btnCancelContent;
            this.Model.BtnCloseVisibility = btnCloseVisibility;
            this.Model.CheckVisibility = checkVisibility;
            // SetButtonVisibility only ever collapses flags, and it runs after the model is
            // filled, so it has the last word on the OK, Cancel and Yes/No visibilities.
            this.SetButtonVisibility(buttonOption);
            this.SetImageSource(image);
        }

        /// <summary>
        /// Raised only by MessageBoxClose; with no subscriber, the click commands still set Result
        /// but nothing closes.
        /// </summary>
        public event Action CloseWindowAction;

        /// <summary>
        /// Common exit path for the four click handlers and Escape; if nothing has subscribed, the
        /// call does nothing.
        /// </summary>
        public void MessageBoxClose()
        {
            if (CloseWindowAction != null)
            {
                CloseWindowAction();
            }
        }

        /// <summary>
        /// Each click handler stores its fixed result before raising the close event, so a handler
        /// on CloseWindowAction already sees the final Result.
        /// </summary>
        public void ClickOk()
        {
            this.Result = System.Windows.MessageBoxResult.OK;
            this.MessageBoxClose();

        }

        public void ClickYes()
        {
            this.Result = System.Windows.MessageBoxResult.Yes;
            this.MessageBoxClose();

        }

        public void ClickNo()
        {
            this.Result = System.Windows.MessageBoxResult.No;
            this.MessageBoxClose();

        }

        public void ClickCancel()
        {
            this.Result = System.Windows.MessageBoxResult.Cancel;
            this.MessageBoxClose();

        }

        /// <summary>
        /// Maps Escape to the option's fallback answer and closes: OK gives OK, OKCancel and
        /// YesNoCancel give Cancel, YesNo gives No. For example, Escape on a YesNo box ends with
        /// No. A ButtonOption outside these four matches no case, so Result is unchanged and the
        /// window stays open.
        /// </summary>
        public void Escape()
        {

            switch (this.Model.ButtonOption)
            {
                case MessageBoxButton.OK:
                    this.Result = System.Windows.MessageBoxResult.OK;
                    this.MessageBoxClose();
                    break;
                case MessageBoxButton.OKCancel:
                case MessageBoxButton.YesNoCancel:
                    this.Result = System.Windows.MessageBoxResult.Cancel;
                    this.MessageBoxClose();
                    break;
                case MessageBoxButton.YesNo:
                    this.Result = System.Windows.MessageBoxResult.No;
                    this.MessageBoxClose();
                    break;
            }
        }

        /// <summary>
        /// Unlike Escape, this never raises CloseWindowAction; it only supplies an answer when no
        /// button has set one. None is the enum's zero value, meaning no click ran. For example, an
        /// OKCancel box closed this way ends as Cancel, while a box where ClickYes already ran
        /// keeps Yes.
        /// </summary>
        public void Close()
        {
            if (this.Result == System.Windows.MessageBoxResult.None)
            {
                switch (this.Model.ButtonOption)
                {
                    case MessageBoxButton.OK:
                        this.Result = System.Windows.MessageBoxResult.OK;
                        break;
                    case MessageBoxButton.OKCancel:
                    case MessageBoxButton.YesNoCancel:
                        this.Result = System.Windows.MessageBoxResult.Cancel;
                        break;
                    case MessageBoxButton.YesNo:
                        this.Result = System.Windows.MessageBoxResult.No;
                        break;
                }
            }
        }

        private bool _isNormalChecked;
        public bool IsNormalChecked
        {
            get
            {
                return _isNormalChecked;
            }
            set
            {
                SetProperty(ref _isNormalChecked, value);
            }
        }

        /// <summary>
        /// Collapses the unused button groups. YesNo hides OK and Cancel, YesNoCancel hides only
        /// OK, OK hides Yes/No and Cancel, and OKCancel hides Yes/No. Any other value hides all
        /// three groups. Yes and No share one flag, so they always appear or disappear together.
        /// Flags this switch does not touch keep whatever the model already holds.
        /// </summary>
        private void SetButtonVisibility(MessageBoxButton buttonOption)
        {
            switch (buttonOption)
            {
                case MessageBoxButton.YesNo:
                    this.Model.CancelVisibility =
                    this.Model.OkVisibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    this.Model.OkVisibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OK:
                    this.Model.YesNoVisibility =
                    this.Model.CancelVisibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    this.Model.YesNoVisibility = Visibility.Collapsed;
                    break;
                default:
                    this.Model.YesNoVisibility =
                    this.Model.OkVisibility =
                    this.Model.CancelVisibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Error and Stop are aliases of Hand, Warning of Exclamation, and Information of Asterisk
        /// in the WPF enum, so they take the same branches. None, or any unlisted value, leaves the
        /// model with no image.
        /// </summary>
        private void SetImageSource(MessageBoxImage image)
        {
            switch (image)
            {
                case MessageBoxImage.Hand:
                    this.Model.MessageImageSource = ToImageSource(SystemIcons.Error);
                    break;
                case MessageBoxImage.Exclamation:
                    this.Model.MessageImageSource = ToImageSource(SystemIcons.Warning);
                    break;
                case MessageBoxImage.Question:
                    this.Model.MessageImageSource = ToImageSource(SystemIcons.Question);
                    break;
                case MessageBoxImage.Asterisk:
                    this.Model.MessageImageSource = ToImageSource(SystemIcons.Information);
                    break;
                default:
                    this.Model.MessageImageSource = null;
                    break;
            }
        }
        /// <summary>
        /// GetHbitmap creates a GDI bitmap that the garbage collector does not track, so it is
        /// deleted right after conversion. If DeleteObject fails, a Win32Exception carrying the
        /// last Win32 error is thrown, and the converted image is never returned.
        /// </summary>
        private ImageSource ToImageSource(Icon icon)
        {
            IntPtr iconPtr = icon.ToBitmap().GetHbitmap();
            ImageSource sr = Imaging.CreateBitmapSourceFromHBitmap(
                         iconPtr,
                         IntPtr.Zero,
                         Int32Rect.Empty,
                         System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            if (!DeleteObject(iconPtr))
            {
                throw new Win32Exception();
            }
            return sr;
        }

        /// <summary>
        /// Read once from the shared user properties when the object is built; later changes to
        /// IsRemindLater are not seen by this instance.
        /// </summary>
        private bool _closeRemindLater = Convert.ToBoolean(ShareData.UserPropertiesShow.IsRemindLater);

        public bool CloseRemindLater
        {
            get
            {
                return _closeRemindLater;
            }
            // Besides raising change notification, the setter writes the choice to
            // ShareData.isChooseNotRemind as 1 for true or 0 for false. It does not write back to
            // IsRemindLater.
            set
            {
                SetProperty(ref _closeRemindLater, value);
                ShareData.isChooseNotRemind = Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Stays None (the enum's zero value) until a click, Escape or Close sets it.
        /// </summary>
        public MessageBoxResult Result { get; set; }

        public MessageBoxWindowModel Model { get; set; }

        public RelayCommand ClickOkCommand { get; set; }
        public RelayCommand ClickYesCommand { get; set; }
        public RelayCommand ClickNoCommand { get; set; }
        public RelayCommand ClickCancelCommand { get; set; }
        public RelayCommand EscapeCommand { get; set; }
        public RelayCommand CloseCommand { get; set; }
        public RelayCommand MessageBoxCloseCommand { get; set; }
    }
}
