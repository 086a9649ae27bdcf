/*
 * Stores the application id used for toast notifications and the activator to call when one is
 * clicked. RegisterAumidAndComServer must run before CreateToastNotifier, because the notifier is
 * created with whichever id was stored last.
 */
using Windows.UI.Notifications;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 桌面程序发送Toast通知的入口：登记应用ID（AUMID）与点击通知时的激活器
    /// </summary>
    public class DesktopNotificationManagerCompat
    {
        private static string _aumid;

        /// <summary>
        /// 点击通知时调用的激活器
        /// </summary>
        public static NotificationActivator Activator { get; private set; }

        /// <summary>
        /// 登记本程序发送通知所用的应用ID
        /// </summary>
        public static void RegisterAumidAndComServer<T>(string aumid) where T : NotificationActivator
        {
            _aumid = aumid;
        }

        /// <summary>
        /// 登记激活器
        /// </summary>
        public static void RegisterActivator<T>() where T : NotificationActivator, new()
        {
            // Each call replaces the previous activator with a new T built by its parameterless
            // constructor.
            Activator = new T();
        }

        /// <summary>
        /// 以登记的应用ID创建通知发送器
        /// </summary>
        public static ToastNotifier CreateToastNotifier()
        {
            return ToastNotificationManager.CreateToastNotifier(_aumid);
        }
    }

    /// <summary>
    /// 通知激活器基类：用户点击通知或其按钮时以通知的参数调用
    /// </summary>
    public abstract class NotificationActivator
    {
        public abstract void OnActivated(string arguments, string appUserModelId);
    }
}
