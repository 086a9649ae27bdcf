// Stand-in for the WinRT toast types (Windows.UI.Notifications, Windows.Data.Xml.Dom) that a
// desktop app reaches through the Windows SDK contracts; no toast host exists here, so a shown
// toast is written to the trace listeners. Only the members SyreBex.Utils calls.
using System.Diagnostics;

namespace Windows.Data.Xml.Dom
{
    public class XmlDocument
    {
        private readonly System.Xml.XmlDocument _document = new System.Xml.XmlDocument();

        public void LoadXml(string xml)
        {
            _document.LoadXml(xml);
        }

        public string GetXml()
        {
            return _document.OuterXml;
        }
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;

    public class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }
    }

    public class ToastNotifier
    {
        private readonly string _applicationId;

        internal ToastNotifier(string applicationId)
        {
            _applicationId = applicationId;
        }

        public void Show(ToastNotification notification)
        {
            Trace.WriteLine("[toast " + _applicationId + "] " + notification.Content.GetXml());
        }
    }

    public static class ToastNotificationManager
    {
        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }
}
