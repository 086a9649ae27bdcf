/*
 * Shows the service agreement, loading a localized HTML page into the embedded browser and sizing
 * the window by language and service set. The view model drives the window through close, message
 * and height callbacks. On close, acceptance sets DialogResult true for the caller. Refusal hides
 * the tray icon, writes the finish logs, deletes the refresh token and relaunches the executable
 * before killing the current process. The browser control is disposed when the window closes.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;

namespace SyreBex
{
    public partial class AgreementUpdateWindow : CommonWindow
    {
        private AgreementViewModel _viewModel;
        /// <summary>
        /// Holds the service key from the constructor; Loaded uses it as the element id put into
        /// the page script and to pick the English window height.
        /// </summary>
        private string services { get; set; }

        public AgreementUpdateWindow(string title,string services)
        {
            InitializeComponent();
            ShowInTaskbar = true;
            this.services = services;
            _viewModel = new AgreementViewModel(title, services);
            _viewModel.CloseWindowAction += _viewModel_CloseWindowAction;
            _viewModel.ShowMessage += ShowViewModelMsg;
            _viewModel.ChangeHeightAction += ChangeHeight;
            DataContext = _viewModel;
            this.Closed += AgreementUpdateWindow_Closed;
        }

        private void AgreementUpdateWindow_Closed(object sender, EventArgs e)
        {
            SignPortal.Dispose();
        }

        private void CommonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Topmost = false;
            // The resource name is built from the user language with dashes turned into
            // underscores, so en-US looks up WebsiteServiceTerms_en_US; if no such resource
            // exists, no page is loaded.
            string resource = "WebsiteServiceTerms_" + ShareData.UserPropertiesShow.Language;
            object val = Controls.Properties.Resources.ResourceManager.GetObject(resource.Replace("-", "_"));
            if (val != null)
                SignPortal.LoadHtml(val.ToString().Replace("getElementById(\"abc_item\")", "getElementById(\"" + services + "\")"));
            try
            {
                string lan = ShareData.UserPropertiesShow.Language;
                // Only English gets a custom browser margin and height; other languages keep the
                // XAML layout, and services values outside the four listed cases keep the XAML
                // height.
                if (lan.ToLower().Equals("en-us"))
                {
                    var margin = new Thickness()
                    {
                        Left = 12,
                        Top = 30,
                        Right = 0,
                        Bottom = 0
                    };
                    BdBrowser.Margin = margin;
                    switch (services)
                    {
                        case "abc":
                            Height = 394;
                            break;
                        case "ab":
                        case "ac":
                        case "bc":
                            Height = 374;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }

        }

        private async void _viewModel_CloseWindowAction()
        {
            if (_viewModel.DialogResult)
            {
                DialogResult = true;
                Close();
                LogHelper.WriteTraceLog(ModuleType.AccountStart, UpLogType.UpLoginLog, GetType().Name, "_viewModel_CloseWindowAction", "agreement is true to login");
                BiLogManager.Instance.OperateLog(UpLogType.UpLoginLog, new System.Collections.Generic.Dictionary<string, object> { { "_viewModel_CloseWindowAction", "agreement is true to login"} });
            }
            else
            {
                App.HideNotifyIcon(false);
                // The finish logs and the relaunch run on a worker thread and are awaited, so Kill
                // below runs only after the new process has started or its failure was logged.
                await Task.Run(() =>
                {
                        BiLogManager.Instance.OperateLog(UpLogType.OperationXinhu);
                        LogHelper.WriteTraceLog(ModuleType.AccountStart, UpLogType.UpLoginLog, GetType().Name, "_viewModel_CloseWindowAction", "agreement is false to restart");
                        BiLogManager.Instance.OperateLog(UpLogType.UpLoginLog, new System.Collections.Generic.Dictionary<string, object> { { "_viewModel_CloseWindowAction", "agreement is false to restart" } });
                        OperationLogManger.Instance.OperateLog(OperateSpecialEventType.APPFinish, OperateType.end,1, OperationLogManger.GetExtend(Pairing.PairedWith("IsDelCache", ShareData.UserPropertiesShow.IsDelCacheFile)), (ShareData.IsSqliteInitSuccess? ShareData.CurrentPageType.ToString():"Login"));
                        OperationLogManger.Instance.OperateLog(OperateSpecialEventType.APPFormalLogPipelineFinish, OperateType.batchUpload, 1, OperationLogManger.GetExtend(Pairing.PairedWith("IsDelCache", ShareData.UserPropertiesShow.IsDelCacheFile)), (ShareData.IsSqliteInitSuccess ? ShareData.CurrentPageType.ToString():"Login"));
                        try
                        {
                            RTChangeAT.DeleteRT();
                            // Relaunches the same executable with the OnlyRestart argument; an
                            // exception from deleting the token or starting the process is only
                            // logged, and the kill below still runs.
                            Process.Start(Process.GetCurrentProcess().MainModule.FileName, "OnlyRestart");
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex);
                        }
                });
                Process.GetCurrentProcess().Kill();
            }
        }

        private void ShowViewModelMsg(object sender, AgreeMsgInfoModel msgInfo)
        {
            // Only an exact, lower-case error MsgType gives an error popup; any other value is
            // shown as a normal message.
            if (msgInfo.MsgType.Equals("error"))
            {
                PopupDialogHelper.MessageError(this, msgInfo.MsgInfo);
            }
            else
            {
                PopupDialogHelper.MessageNormal(this, msgInfo.MsgInfo);
            }
        }

        public void ChangeHeight(double height)
        {
            Height = height;
        }
    }
}
