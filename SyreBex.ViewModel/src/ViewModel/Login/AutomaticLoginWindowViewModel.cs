/*
 * Backs a dialog asking whether to keep automatic login, with one command per choice. Cancelling
 * only raises CloseAction; keeping sets IsAutoLogin on both shared user objects, writes the flag
 * to the UserProperties table, saves the RT through RTChangeAT.EncryptSaveRT between begin and end
 * trace logs, records an operation log, and then raises CloseAction.
 */
using System;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.ViewModel.Login
{
    public class AutomaticLoginWindowViewModel : BindableBase
    {
        public event Action CloseAction;
        public RelayCommand KeepAutometricLoginCommand { get; set; }
        public RelayCommand CancleAutometricLoginCommand { get; set; }
        public AutomaticLoginWindowViewModel()
        {
            KeepAutometricLoginCommand = new RelayCommand(KeepAutometricLogin);
            CancleAutometricLoginCommand = new RelayCommand(CancleAutometricLogin);
        }
        private void CancleAutometricLogin()
        {
            CloseAction?.Invoke();
        }
        private void KeepAutometricLogin()
        {
            //保留自动登录
            ShareData.UserInfo.IsAutoLogin = true;
            ShareData.UserPropertiesShow.IsAutoLogin = true;
            // The flag is formatted with bool.ToString, so the stored Value is "True"; the
            // returned task is not awaited, so the window closes without waiting for the write.
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.IsAutoLogin, "IsAutoLogin"));
            //保存RT
            LogHelper.WriteBeginTraceLog(ModuleType.SDKKIT_OAUTH_SIGN,  UpLogType.SIGNIN_BEGIN , GetType().Name, "ContinueLoginOperation", "SaveRT");
            RTChangeAT.EncryptSaveRT(ShareData.UserInfo.RT);
            LogHelper.WriteEndTraceLog(ModuleType.SDKKIT_OAUTH_SIGN,  UpLogType.SIGNIN_BEGIN, GetType().Name, "ContinueLoginOperation", "SaveRT");
            BiLogManager.Instance.OperateLog(UpLogType.SIGNIN_BEGIN, new System.Collections.Generic.Dictionary<string, object>(1) { { "ContinueLoginOperation", "SaveRT" } });

            CloseAction?.Invoke();
        }


    }
}
