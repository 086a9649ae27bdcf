/*
 * Backs a popup dialog whose result handling mirrors the message box window: click commands record
 * a MessageBoxResult, Escape picks the option's fallback answer, and Close fills that answer in
 * only when none was chosen. Closing is requested by broadcasting a fixed string key through the
 * Messenger singleton instead of raising an event. Icons are vector geometries and brushes taken
 * from application resources rather than system bitmaps.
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
    public class PopupDialogWindowViewModel : BindableBase
    {
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Creates only an empty model: every command property stays null, so bound buttons have
        /// nothing to run.
        /// </summary>
        public PopupDialogWindowViewModel()
        {
            Model = new PopupDialogWindowModel();
        }

        /// <summary>
        /// Unlike the message box window, no button visibility or button text is set here; the
        /// model receives only the title, message, button option and icon.
        /// </summary>
        public PopupDialogWindowViewModel(string title,
            string message,
            MessageBoxImage image,
            MessageBoxButton buttonOption)
        {
            Model = new PopupDialogWindowModel();
            ClickOkCommand = new RelayCommand(ClickOk);
            ClickYesCommand = new RelayCommand(ClickYes);
            ClickNoCommand = new RelayCommand(ClickNo);
            ClickCancelCommand = new RelayCommand(ClickCancel);
            EscapeCommand = new RelayCommand(Escape);
            CloseCommand = new RelayCommand(Close);
            PopupDialogWindowCloseCommand = new RelayCommand(PopupDialogWindowClose);
            this.Model.Title = title;
            this.Model.Message = message;
            this.Model.ButtonOption = buttonOption;
            this.SetImageSource(image);
        }
        /// <summary>
        /// The key must match the one the closing side registered with Messenger; if the two
        /// strings differ, clicking a button sets Result but the dialog stays open.
        /// </summary>
        public void PopupDialogWindowClose()
        {
            Messenger.Instance().Notify("PopupDialogWindowCloseCommand");
        }

        /// <summary>
        /// Each click handler sets Result before notifying, so whatever reacts to the key already
        /// sees the final answer.
        /// </summary>
        public void ClickOk()
        {
            this.Result = System.Windows.MessageBoxResult.OK;
            this.PopupDialogWindowClose();
        }

        public void ClickYes()
        {
            this.Result = System.Windows.MessageBoxResult.Yes;
            this.PopupDialogWindowClose();
        }

        public void ClickNo()
        {
            this.Result = System.Windows.MessageBoxResult.No;
            this.PopupDialogWindowClose();
        }

        public void ClickCancel()
        {
            this.Result = System.Windows.MessageBoxResult.Cancel;
            this.PopupDialogWindowClose();
        }

        /// <summary>
        /// OK gives OK, OKCancel and YesNoCancel give Cancel, and YesNo gives No; each of these
        /// then notifies. Any other ButtonOption matches no case, so Result is unchanged and no
        /// notification is sent.
        /// </summary>
        public void Escape()
        {

            switch (this.Model.ButtonOption)
            {
                case MessageBoxButton.OK:
                    this.Result = System.Windows.MessageBoxResult.OK;
                    this.PopupDialogWindowClose();
                    break;
                case MessageBoxButton.OKCancel:
                case MessageBoxButton.YesNoCancel:
                    this.Result = System.Windows.MessageBoxResult.Cancel;
                    this.PopupDialogWindowClose();
                    break;
                case MessageBoxButton.YesNo:
                    this.Result = System.Windows.MessageBoxResult.No;
                    this.PopupDialogWindowClose();
                    break;
            }
        }

        /// <summary>
        /// Sends no close notification; it only supplies the fallback answer when Result is still
        /// None, so an earlier click result is kept.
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

        /// <summary>
        /// Hand (alias Error, Stop) and Exclamation (alias Warning) share the warning geometry and
        /// WarningBrush. Asterisk (alias Information) gets the success geometry and SuccessColor.
        /// Question, None and other values set nothing, so the model keeps its existing icon
        /// values. The as casts yield null if a resource has another type, and FindResource throws
        /// if a key is missing.
        /// </summary>
        private void SetImageSource(MessageBoxImage image)
        {
            switch (image)
            {
                case MessageBoxImage.Hand:
                case MessageBoxImage.Exclamation:
                    this.Model.MessageImageSource = System.Windows.Application.Current.FindResource("Svg_Prompt_Warn") as GeometryGroup;
                    this.Model.IconColor = System.Windows.Application.Current.FindResource("WarningBrush") as SolidColorBrush;
                    break;
                case MessageBoxImage.Asterisk:
                    this.Model.MessageImageSource = System.Windows.Application.Current.FindResource("Svg_Transfer_Success") as Geometry;
                    this.Model.IconColor = System.Windows.Application.Current.FindResource("SuccessColor") as SolidColorBrush;
                    break;
            }
        }
        /// <summary>
        /// Converts an icon to a WPF image through a GDI bitmap handle. The handle is deleted right
        /// after conversion, and a failed delete throws a Win32Exception instead of returning the
        /// image.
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
        /// Stays None (the enum's zero value) until a click, Escape or Close sets it.
        /// </summary>
        public MessageBoxResult Result { get; set; }

        public PopupDialogWindowModel Model { get; set; }

        public RelayCommand ClickOkCommand { get; set; }
        public RelayCommand ClickYesCommand { get; set; }
        public RelayCommand ClickNoCommand { get; set; }
        public RelayCommand ClickCancelCommand { get; set; }
        public RelayCommand EscapeCommand { get; set; }
        public RelayCommand CloseCommand { get; set; }
        public RelayCommand PopupDialogWindowCloseCommand { get; set; }
    }
}
