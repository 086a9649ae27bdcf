/*
 * Builds and shows Windows toast notifications for sync-drive events. Titles, text and button
 * captions come from WPF application resources, and the logo comes from an image in the
 * application base directory. Each public method picks its resource keys and image, logs the image
 * path, then hands off to one of two private builders. PopToastNotification shows one button whose
 * arguments carry a folder address or a fixed id, while NoBtnPopToastNotification shows only text
 * and the logo. Both serialize a ToastContent to XML and show it through a desktop notifier, and
 * all callers reach them through the shared Instance. Application.Current must be available, since
 * every text lookup goes through its FindResource.
 */
namespace SyreBex.Utils.SyncDriver
{
    using SyreBex.Utils.Helpers;
    using Microsoft.Toolkit.Uwp.Notifications;
    using System;
    using System.IO;
    using Windows.UI.Notifications;

    public class SyncDriveToastNotificationProvider
    {
        /// <summary>
        /// The Lazy is read at once while the static property is initialized, so the single
        /// instance is created when the class is first used and is then shared by all callers.
        /// </summary>
        public static SyncDriveToastNotificationProvider Instance { get; } = new Lazy<SyncDriveToastNotificationProvider>().Value;

        /// <summary>
        /// 弹出消息
        /// </summary>
        public void RenamePopToastNotification(string message)
        {
            // The message is read as "name|address": the first part is shown shortened in the text
            // and the second becomes the button's target. A message without '|' makes the read of
            // info[1] throw.
            var title = System.Windows.Application.Current.FindResource("RenameTitle") as string;
            string[] info = message.Split('|');
            string substrings = "";
            int tipLen = 0;
            // Counts display width, with ideographs from U+4E00 to U+9FBB counting 2 and every
            // other character 1, and stops before the character that brings the width to 20. At
            // most 19 Latin characters or 9 ideographs are kept. With 20 Latin letters, for
            // example, the twentieth raises the width to 20 and is dropped.
            foreach (char c in info[0])
            {
                if (c >= 0x4E00 && c <= 0x9FBB)
                {
                    tipLen += 2;
                }
                else
                {
                    tipLen++;
                }
                if (tipLen >= 20)
                {
                    break;
                }
                substrings += c;
            }
            // The ellipsis is added only when something was cut, so a name of exactly 19 Latin
            // characters is shown in full without one.
            if (substrings != info[0])
            {
                substrings += "...";
            }

            // The RenameContent resource must be a format string with a {0} slot for the shortened
            // name. FindResource throws if the key is missing.
            var content = string.Format(System.Windows.Application.Current.FindResource("RenameContent") as string, substrings);
            string imageFolder = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "RenameToast.png");
            LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                Common.Enum.UpLogType.Lifecycle,
                "SpacePopToastNotification",
                " imageFolder " + imageFolder);
            // The ViewRenameFile caption replaces the default button text, and info[1] replaces
            // the fixed id in the button arguments.
            this.PopToastNotification(title, content, imageFolder, System.Windows.Application.Current.FindResource("ViewRenameFile").ToString(), info[1]);
        }

        public void RenamesPopToastNotification(string message)
        {
            // Uses the same "first|second" layout as the single rename, but info[0] is formatted
            // into the title, unshortened, instead of into the content.
            string[] info = message.Split('|');
            var title = string.Format(System.Windows.Application.Current.FindResource("RenameTitles") as string, info[0]);
            var content = System.Windows.Application.Current.FindResource("RenameContents") as string;
            string imageFolder = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "RenameToast.png");
            LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                Common.Enum.UpLogType.Lifecycle,
                "SpacePopToastNotification",
                " imageFolder " + imageFolder);
            this.PopToastNotification(title, content, imageFolder, System.Windows.Application.Current.FindResource("ViewRenameFile").ToString(), info[1]);
        }
        /// <summary>
        /// 设置云盘空间已满消息
        /// </summary>
        public void SpacePopToastNotification()
        {
            //消息标题
            var title = System.Windows.Application.Current.FindResource("Space_Toast_Title") as string;
            //消息内容
            var content = System.Windows.Application.Current.FindResource("Space_Toast_Content") as string;
            //图像文件夹位置
            string imageFolder = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"toast_unfull.png");
            LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                Common.Enum.UpLogType.Lifecycle,
                "SpacePopToastNotification",
                " imageFolder " + imageFolder);
            // No caption or address is passed, so the button gets the Space_Toast_Button text and
            // the fixed id as its address.
            this.PopToastNotification(title, content, imageFolder);
        }

        /// <summary>
        /// 用户空间将满Toast
        /// </summary>
        public void WillFullPopToastNotification(string message)
        {
            var title = System.Windows.Application.Current.FindResource("WillFull_Toast_Title") as string;
            var content = System.Windows.Application.Current.FindResource("WillFull_Toast_Content") as string;
            string imageFolder = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"toast_unenougth.png");
            LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                Common.Enum.UpLogType.Lifecycle,
                "SpacePopToastNotification",
                " imageFolder " + imageFolder);
            // Differs from SpacePopToastNotification only in its resource keys and image.
            this.PopToastNotification(title, content, imageFolder);
        }

        /// <summary>
        /// 移动端用户容量不足Toast
        /// </summary>
        public void InsufficientPopToastNotification(string message)
        {
            var title = System.Windows.Application.Current.FindResource("Insufficient_Toast_Title") as string;
            var content = System.Windows.Application.Current.FindResource("Insufficient_Toast_Content") as string;
            string imageFolder = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"toast_unenougth.png");
            LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                Common.Enum.UpLogType.Lifecycle,
                "SpacePopToastNotification",
                " imageFolder " + imageFolder);
            this.PopToastNotification(title, content, imageFolder);
        }

        /// <summary>
        /// 文件夹最深路径超限
        /// </summary>
        /// <param name="message"></param>
        /// <param name="maxPathDepth"></param>
        public void FileDeepPopToastNotification(string message, int maxPathDepth = 20)
        {
            //图像文件夹位置
            string imageFolder = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"toast_unenougth.png");
            LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                Common.Enum.UpLogType.Lifecycle,
                "FileDeepPopToastNotification",
                " imageFolder " + imageFolder);
            //消息标题
            var title = System.Windows.Application.Current.FindResource("FileDeep_Toast_Title") as string;
            //消息内容
            var content = string.Format(System.Windows.Application.Current.FindResource("FileDeep_Toast_Content") as string, maxPathDepth);
            // The quoted message is put in front of the resource title, so a message of Docs gives
            // "Docs" followed by the title. The content receives maxPathDepth, 20 unless given, in
            // its {0} slot.
            title = "\"" + message + "\"" + title;
            // Shows the toast without a button. No image is passed, so NoBtnPopToastNotification
            // uses its default image.
            this.NoBtnPopToastNotification(title, content);
        }

        /// <summary>
        /// 弹出消息
        /// </summary>
        private void PopToastNotification(string title, string content, string imageFolder, string btnContentStr = null, string folderAddress = null)
        {
            // This fixed id goes into the launch arguments and, when no folder address is given,
            // into the button arguments as well.
            int conversationId = 5;

            string strings;
            if (btnContentStr == null)
            {
                // Only null selects the default caption; an empty string is used as given. The
                // same holds for folderAddress below.
                strings = System.Windows.Application.Current.FindResource("Space_Toast_Button") as string;
            }
            else
            {
                strings = btnContentStr;
            }
            string address;
            if (folderAddress == null)
            {
                address = conversationId.ToString();
            }
            else
            {
                address = folderAddress;
            }
            // Clicking the toast body launches with action=viewConversation, while the button
            // sends action=configer with the chosen address, so the two activations differ in
            // their action value.
            ToastContent toastContent = new ToastContent()
            {
                Launch = new global::Microsoft.QueryStringDotNET.QueryString()
                {
                    { "action", "viewConversation" },
                    { "conversationId", conversationId.ToString() }
                }.ToString(),

                Duration = ToastDuration.Long,
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                        {
                            //标题
                            new AdaptiveText()
                            {
                                Text = title

                            },

                            //設定使用至第二行
                            new AdaptiveText()
                            {
                                Text = content
                            }
                        },
                        AppLogoOverride = new ToastGenericAppLogo()
                        {
                            Source = imageFolder,
                            HintCrop = ToastGenericAppLogoCrop.Circle
                        }
                    }
                },

                Actions = new ToastActionsCustom()
                {
                    Buttons =
                    {
                    new ToastButton(strings, new global::Microsoft.QueryStringDotNET.QueryString()
                    {
                        { "action", "configer" },
                        { "conversationId", address }
                    }.ToString()) }
                }
            };

            // GetContent serializes the toast to XML, which is loaded into a WinRT XmlDocument
            // because ToastNotification is constructed from that type.
            var xml = new Windows.Data.Xml.Dom.XmlDocument();
            xml.LoadXml(toastContent.GetContent());

            var toast = new ToastNotification(xml);
            // A notifier is created from DesktopNotificationManagerCompat for each toast shown.
            DesktopNotificationManagerCompat.CreateToastNotifier().Show(toast);
        }

        /// <summary>
        /// 弹出无按钮消息
        /// </summary>
        private void NoBtnPopToastNotification(string title, string content, string imageFolder = "")
        {
            int conversationId = 5;

            // A null or empty image falls back to toast_unenougth.png in the application base
            // directory.
            imageFolder = string.IsNullOrEmpty(imageFolder)
                ? Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "toast_unenougth.png")
                : imageFolder;

            // Uses the same launch arguments, duration and layout as PopToastNotification but sets
            // no Actions, so the toast has no button.
            ToastContent toastContent = new ToastContent()
            {
                Launch = new global::Microsoft.QueryStringDotNET.QueryString()
                {
                    { "action", "viewConversation" },
                    { "conversationId", conversationId.ToString() }
                }.ToString(),

                Duration = ToastDuration.Long,
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                        {
                            //标题
                            new AdaptiveText()
                            {
                                Text = title

                            },

                            //設定使用至第二行
                            new AdaptiveText()
                            {
                                Text = content
                            }
                        },
                        AppLogoOverride = new ToastGenericAppLogo()
                        {
                            Source = imageFolder,
                            HintCrop = ToastGenericAppLogoCrop.Circle
                        },
                    }
                }
            };

            var xml = new Windows.Data.Xml.Dom.XmlDocument();
            xml.LoadXml(toastContent.GetContent());

            var toast = new ToastNotification(xml);
            DesktopNotificationManagerCompat.CreateToastNotifier().Show(toast);
        }

        /// <summary>
        /// 设置云盘文件正在下载中消息
        /// </summary>
        public void FileIsDownlodingtPopToastNotification(string message)
        {
            var title = System.Windows.Application.Current.FindResource("FileIsDownloding_Toast_Title") as string;
            var content = System.Windows.Application.Current.FindResource("FileIsDownloding_Toast_Content") as string;
            //图像文件夹位置
            string imageFolder = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"toast_unfull.png");
            LogHelper.WriteDebugLog(Common.Enum.ModuleType.GalvorioSyncDrive,
                Common.Enum.UpLogType.Lifecycle,
                "FileIsDownlodingtPopToastNotification",
                " imageFolder " + imageFolder);
            // Passes its own image, so the fallback in NoBtnPopToastNotification does not apply
            // here.
            this.NoBtnPopToastNotification(title, content, imageFolder);
        }
    }
}
