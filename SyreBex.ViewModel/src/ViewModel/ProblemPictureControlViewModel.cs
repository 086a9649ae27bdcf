/*
 * View model for one problem picture with a delete command; deleting posts the picture's
 * ControlCode through the shared Messenger, so whoever listens for that code removes the matching
 * picture.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.ViewModel
{
    public class ProblemPictureControlViewModel : BindableBase
    {
        public RelayCommand DeletePicCommand { get; set; }


        private string _controlCode;



        private string _imageSource = "";
        public string ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value; OnPropertyChanged("ImageSource"); }
        }
        public string ControlCode
        {
            get { return _controlCode; }
            set { _controlCode = value; OnPropertyChanged("ControlCode"); }
        }
        public ProblemPictureControlViewModel(string source, string controlCode)
        {
            ImageSource = source;
            DeletePicCommand = new RelayCommand(DeletePic);
            ControlCode = controlCode;
        }

        private void DeletePic()
        {

            // Sends only the code string, so any listener registered for it reacts, not just this
            // picture's owner.
            Messenger.Instance().Notify(ControlCode);
        }

    }
}
