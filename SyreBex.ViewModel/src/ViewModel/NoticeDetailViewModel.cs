/*
 * Holds a notice's details for display. Model starts non-null, and GotoCommand raises change
 * notification, so a command assigned after binding is still picked up.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 公告详情（NoticeDetailWindow）：调用方填入 Model，有详情链接时给出 GotoCommand
    /// </summary>
    public class NoticeDetailViewModel : BindableBase
    {
        public NoticeDetailModel Model { get; set; } = new NoticeDetailModel();

        private RelayCommand _gotoCommand;
        public RelayCommand GotoCommand
        {
            get { return _gotoCommand; }
            set { SetProperty(ref _gotoCommand, value); }
        }
    }
}
