/*
 * Pairs a file name with a reason text for display; FileName starts empty but Reason stays null
 * until assigned, so bindings may see null.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Gallery.Model
{
    public class ExceptionModel : BindableBase
    {
        private string _fileName = "";
        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        private string _reason;
        public string Reason
        {
            get => _reason;
            set => SetProperty(ref _reason, value);
        }
    }
}
