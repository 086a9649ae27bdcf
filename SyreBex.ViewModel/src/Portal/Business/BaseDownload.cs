/*
 * Download asks where to save unless the user has set a default download folder, and then hands
 * the actual download to the subclass through DownloadFile. If the user cancels the dialog,
 * nothing is downloaded. On the Classification page, a cancel also sends the portal a "Download"
 * call whose JSON is a single FileLockObject enabled for path "/".
 */
using System.Collections.Generic;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using SyreBex.Utils.Helpers;
using SyreBex.Model;
using Newtonsoft.Json;

namespace SyreBex.Portal.Business
{
    /// <summary>
    /// 下载文件基类
    /// </summary>
    public abstract class BaseDownload
    {
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="urlOrJson">url或json对象</param>
        public abstract void DownloadFile(string urlOrJson);

        /// <summary>
        /// 下载前弹窗提示
        /// 从UI调到ViewModel中实现,
        /// </summary>
        /// <param name="urlOrJson"></param>
        public void Download(string urlOrJson)
        {
            // The dialog is skipped only when settings exist and IsDefaultDownLoadFolder equals 1.
            if (ShareData.UserPropertiesShow == null || ShareData.UserPropertiesShow.IsDefaultDownLoadFolder != 1)
            {
                // Any result other than true counts as a cancel.
                if (AppManager.Instance.App.ShowDownloadWindow() != true)
                {
                    if (PageType.Classification == ShareData.CurrentPageType)
                    {
                        PCCallPortalEventArgs callParam = null;
                        FileLockObject option = new FileLockObject();
                        option.OperationEnable = true;
                        option.EnablePath = "/";
                        string json = JsonConvert.SerializeObject(new List<FileLockObject> { option });
                        callParam = new PCCallPortalEventArgs(ModuleType.Photo, "Download", new object[] { json });
                        Messenger.Instance().Notify("TransferCompletePCCallCommand", callParam);
                    }
                    return;
                }
            }

            // Reached either with a default folder set or after the user confirms the dialog.
            DownloadFile(urlOrJson);
        }

    }
}
