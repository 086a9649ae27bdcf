using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 用户头像栏：注销与退出经 Messenger 交给主窗口
    /// （"MainUserInfoHeaderLogOutCommand"、"MainUserInfoHeaderExitCommand"）
    /// </summary>
    public class MainUserInfoHeadControlViewModel : BindableBase
    {
        public UserInfoModel Model
        {
            get { return ShareData.UserInfo; }
        }

        public RelayCommand LogOutCommand { get; private set; }

        public RelayCommand ExitCommand { get; private set; }

        public MainUserInfoHeadControlViewModel()
        {
            LogOutCommand = new RelayCommand(() => Messenger.Instance().Notify("MainUserInfoHeaderLogOutCommand"));
            ExitCommand = new RelayCommand(() => Messenger.Instance().Notify("MainUserInfoHeaderExitCommand"));
        }
    }
}
