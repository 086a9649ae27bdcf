/*
 * Prepares the web login window once it has loaded: it runs the login factory's setting
 * initialization, then points the browser at the portal's login page.
 */
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using System;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 网页登录窗口（NewLoginWindow）：浏览器就绪后初始化设置（地址查询、配置等），再打开登录页；
    /// 取得授权码后的登录由 BaseLoginViewModel 完成
    /// </summary>
    public class LoginWindowViewModel : BaseLoginViewModel
    {
        /// <summary>
        /// 门户的登录入口，lang 为当前语言（切换语言时窗口按它替换）
        /// </summary>
        private const string LoginPath = "/pcLogin?lang=";

        public LoginWindowViewModel()
        {
            Model = new BaseLoginModel();
        }

        /// <summary>
        /// 设置初始化失败时退出程序（InitSetting 已提示原因）
        /// </summary>
        public void LoadedLoginWindow()
        {
            if (!AppManager.Instance.LoginFactory.InitSetting())
            {
                // Ends the process with code 0, so the Url below is never set.
                Environment.Exit(0);
            }
            // For example, Language "ZH-CN" gives PortalUrl + "/pcLogin?lang=zh-cn".
            Model.Url = InterfaceDescription.PortalUrl + LoginPath + ShareData.UserPropertiesShow.Language.ToLower();
        }
    }
}
