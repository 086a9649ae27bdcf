/*
 * Handles clicks on sync-drive notifications. It parses the activation arguments as a query string
 * and logs them, then opens the conversationId folder in Explorer when the action is configer and
 * the folder exists.
 */
namespace SyreBex.Utils.SyncDriver
{
    using Microsoft.QueryStringDotNET;
    using SyreBex.Utils.Helpers;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// 同步盘通知的激活器：点击按钮（action=configer）时打开conversationId所指的文件夹
    /// </summary>
    public class SyncDriveNotificationActivator : NotificationActivator
    {
        public override void OnActivated(string arguments, string appUserModelId)
        {
            var args = QueryString.Parse(arguments);
            string folder = args["conversationId"];
            LogHelper.WriteTraceLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                Common.Enum.UpLogType.Lifecycle,
                "SyncDriveNotificationActivator",
                "OnActivated " + arguments);
            if (args["action"] == "configer" && Directory.Exists(folder))
            {
                // The path is quoted so that a folder with spaces reaches Explorer as one
                // argument.
                Process.Start("explorer.exe", "\"" + folder + "\"");
            }
        }
    }
}
