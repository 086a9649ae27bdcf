/*
 * Shows a purchase-space web page and ties it to a view model: browser events become view-model
 * commands, and view-model requests become browser calls. The window registers itself with
 * AppManager so other code can reach it, and its public methods close the window or copy the
 * loaded page's title into the model. Closing sends the ResetPurchaseSpaceWindow message, shuts
 * the browser, hides the app mask and writes a trace log.
 */
using System.Windows;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;

namespace SyreBex
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using SyreBex.Controls;
  /// <summary>
	/// PurchaseSpaceWindow.xaml 的交互逻辑
	/// </summary>
    public partial class PurchaseSpaceWindow : BaseWindow, IPurchaseSpace
    {
        PurchaseSpaceViewModel viewModel;

        public PurchaseSpaceWindow()
        {
            this.viewModel = new PurchaseSpaceViewModel();
            this.InitializeComponent();
            this.DataContext = this.viewModel;
            // The page's events go to the view model's commands; its requests come back here.
            web.WebInit += (sender, e) => viewModel.WebInitCommand.Execute(e);
            web.PortalCallPC += (sender, e) => viewModel.PortalCallPCCommand.Execute(e);
            web.Navigating += (sender, e) => viewModel.NavigatingCommand.Execute(e);
            web.Navigated += (sender, e) => viewModel.NavigatedCommand.Execute(e);
            web.Error += (sender, e) => viewModel.NavigateErrorCommand.Execute(e);
            web.Logout += (sender, e) => viewModel.LogoutCommand.Execute(e);
            viewModel.BrowserRequest.Raised += (sender, e) =>
            {
                // BrowserRequest carries a method name: RefreshUrl takes the first element of an
                // object[] parameter as the URL, ReLogin passes null, and any other name is
                // ignored.
                if (e.Context.Method == "RefreshUrl")
                {
                    web.RefreshUrl(((object[])e.Context.Parameter)[0] as string);
                }
                else if (e.Context.Method == "ReLogin")
                {
                    web.ReLogin(null);
                }
            };
            // Refresh likewise reads its argument as the first element of an object[] parameter.
            viewModel.RefreshRequest.Raised += (sender, e) => web.Refresh(((object[])e.Context.Parameter)[0] as string);

            AppManager.Instance.PurchaseSpace = this;
        }

        public void CloseUpPage(string param)
        {
            this.Close();
        }

        public void LoadedPage(string pageName)
        {
            // The source is fetched asynchronously and parsed with HtmlAgilityPack; the
            // continuation may run off the UI thread, so the title is set through
            // Dispatcher.Invoke, and a faulted fetch leaves the title unchanged.
            this.web.GetWebBrowser().GetBrowser().MainFrame.GetSourceAsync().ContinueWith(e =>
            {
                if (!e.IsFaulted)
                {
                    string html = e.Result;
                    HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
                    htmlDoc.LoadHtml(html);
                    this.Dispatcher.Invoke(() =>
                    {
                        this.viewModel.Model.Title = htmlDoc.DocumentNode.SelectSingleNode("//title").InnerHtml;
                    });
                }
            });
        }
        protected override void OnClosed(EventArgs e)
        {
            // The reset message goes out and the base handler runs before the browser is closed
            // and the mask hidden.
            Messenger.Instance().Notify("ResetPurchaseSpaceWindow");
            base.OnClosed(e);
            this.web.CloseBrowser();
            AppManager.Instance.App.ShowMask(false);
            LogHelper.WriteTraceLog(ModuleType.UserInterface,UpLogType.UiOpt, GetType().Name,"OnClosed", "Closed PurchaseSpaceWindow");
        }

        private void ThisWnd_Closed(object sender, EventArgs e)
        {
            //关闭购买容量界面操作记录
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BuySpaceWinClosed, OperateType.Single, 1);
        }
    }
}
