/*
 * Exposes the shared user information as a bindable Model for a view, and adds a StringBuilder
 * helper that appends text followed by the platform line break.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model;
using System;
using System.Linq;
using System.Text;

namespace SyreBex.ViewModel
{
     static class StringBuilderEx
    {
        public static void AppendWithNewLine(this StringBuilder sb, string str)
        {
            sb.Append(str);
            sb.Append(Environment.NewLine);
        }
    }
    public class MainUserInfoViewModel : BindableBase
    {

        private UserInfoModel _model;
        public UserInfoModel Model
        {
            get { return _model; }
            set { SetProperty(ref _model, value); }
        }


        public MainUserInfoViewModel()
        {
            Model = new UserInfoModel();
            
            // Model's value after construction is whatever Global.ShareData.UserInfo holds at this
            // moment.
            Model = Global.ShareData.UserInfo;
        }

    }


}
