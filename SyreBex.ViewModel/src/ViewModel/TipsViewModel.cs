/*
 * Carries the text of the export-result tip. AllString is the full text, LinkString its trailing
 * link text, and FilePath the file the link opens. Each setter raises a change notification, so
 * values set after binding still show.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 导出结果提示（TipsWindow）：调用方在显示前填入全文、其结尾的链接文字和链接打开的文件
    /// </summary>
    public class TipsViewModel : BindableBase
    {
        private string _allString;
        public string AllString
        {
            get { return _allString; }
            set { SetProperty(ref _allString, value); }
        }

        private string _linkString;
        public string LinkString
        {
            get { return _linkString; }
            set { SetProperty(ref _linkString, value); }
        }

        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set { SetProperty(ref _filePath, value); }
        }
    }
}
