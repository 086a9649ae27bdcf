/*
 * Backs an export-result popup. Setting IsSuccess switches the icon, which of the success and
 * failure parts is visible, and the message, and raises a change notification for each. Before
 * IsSuccess is set, the fields already hold the success layout. OpenCommand shows FilePath
 * selected in Explorer, and CloseCommand raises ClosedRequest.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Common.Mvvm;
using System.Windows.Media.Imaging;
using System.IO;
using SyreBex.Model;
using SyreBex.Utils.Helpers;

namespace SyreBex.ViewModel
{
    public class DownloadStatusViewModel : BaseModel
    {
        private bool _issuccess;
        public bool IsSuccess
        {
            get
            {
                return _issuccess;
            }
            set
            {
                _issuccess = value;
                // Message text comes from application resources, and FindResource throws if the
                // key is missing; each assigned property notifies on its own before IsSuccess
                // does.
                if (_issuccess)
                {
                    ImageSource = new BitmapImage(new Uri("Images/popup_success.png", UriKind.Relative));
                    SuccessShow = Visibility.Visible;
                    FailedShow = Visibility.Collapsed;
                    Message = Application.Current.FindResource("Export_Sucess").ToString();
                }
                else
                {
                    ImageSource = new BitmapImage(new Uri("Images/popup_error.png", UriKind.Relative));
                    SuccessShow = Visibility.Collapsed;
                    FailedShow = Visibility.Visible;
                    Message = Application.Current.FindResource("Export_Failed").ToString();
                }
                OnPropertyChanged("IsSuccess");
            }
        }

        /// <summary>
        /// Success icon by default, matching the success part being visible by default.
        /// </summary>
        private BitmapImage _ImageSource = new BitmapImage(new Uri("Images/popup_success.png", UriKind.Relative));
        public BitmapImage ImageSource
        {
            get
            {
                return _ImageSource;
            }
            set
            {
                _ImageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }
        /// <summary>
        /// Visibility's default value is Visible, so the success part shows until IsSuccess is set
        /// to false.
        /// </summary>
        public Visibility _successShow;
        public Visibility SuccessShow
        {
            get
            {
                return _successShow;
            }
            set
            {
                _successShow = value;
                OnPropertyChanged("SuccessShow");
            }
        }

        private Visibility _fialedShow = Visibility.Collapsed;
        public Visibility FailedShow
        {
            get
            {
                return _fialedShow;
            }
            set
            {
                _fialedShow = value;
                OnPropertyChanged("FailedShow");
            }
        }

        /// <summary>
        /// Default success text, replaced from resources once IsSuccess is set.
        /// </summary>
        private string _message = "导出成功，";
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }
        public RelayCommand CloseCommand { get; private set; }

        public InteractionRequest<Notification> ClosedRequest { get; private set; }

        public RelayCommand OpenCommand { get; private set; }

        public string FilePath { get; set; }

        public DownloadStatusViewModel()
        {
            CloseCommand = new RelayCommand(CloseWindow);
            OpenCommand = new RelayCommand(OpenFolder);
            this.ClosedRequest = new InteractionRequest<Notification>();
        }

        private async void OpenFolder()
        {
            // Does nothing for an unset path or a file that no longer exists; otherwise Explorer
            // opens with the file selected, started on a worker thread.
            if (FilePath != null && File.Exists(FilePath))
            {
                await Task.Run(() =>
                {
                    System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + this.FilePath + "\"");
                });
            }
        }

        private void CloseWindow()
        {
            // Raises ClosedRequest with Method set to Closed for whatever handles the request.
            this.ClosedRequest.Raise(new Notification { Method = "Closed" });
        }
    }
}
