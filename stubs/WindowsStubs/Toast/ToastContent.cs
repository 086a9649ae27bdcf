// Stand-in for the toast builder of Microsoft.Toolkit.Uwp.Notifications (Windows Community
// Toolkit); its net48 package needs the Windows SDK contracts, which are not served here. Only the
// members SyreBex.Utils's SyncDriveToastNotificationProvider calls; GetContent writes the same toast XML.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    /// <summary>
    /// The toolkit's ToastGenericAppLogoCrop also has a None value, which this stub lacks.
    /// </summary>
    public enum ToastGenericAppLogoCrop
    {
        Default,
        Circle
    }

    public class AdaptiveText
    {
        public string Text { get; set; }
    }

    public class ToastGenericAppLogo
    {
        public string Source { get; set; }

        public ToastGenericAppLogoCrop HintCrop { get; set; }
    }

    public class ToastBindingGeneric
    {
        public IList<AdaptiveText> Children { get; } = new List<AdaptiveText>();

        public ToastGenericAppLogo AppLogoOverride { get; set; }
    }

    public class ToastVisual
    {
        public ToastBindingGeneric BindingGeneric { get; set; }
    }

    public class ToastButton
    {
        public ToastButton(string content, string arguments)
        {
            Content = content;
            Arguments = arguments;
        }

        public string Content { get; }

        public string Arguments { get; }
    }

    public class ToastActionsCustom
    {
        public IList<ToastButton> Buttons { get; } = new List<ToastButton>();
    }

    public class ToastContent
    {
        public string Launch { get; set; }

        public ToastDuration Duration { get; set; }

        public ToastVisual Visual { get; set; }

        public ToastActionsCustom Actions { get; set; }

        /// <summary>
        /// The toast as the XML that Windows' ToastNotification takes.
        /// </summary>
        public string GetContent()
        {
            // Only text lines, the app logo, launch, a long duration and button actions are
            // written; the toolkit's ToastContent also carries audio, a scenario, a header and
            // other parts, which this stub has no members for.
            var binding = new XElement("binding", new XAttribute("template", "ToastGeneric"));
            var generic = Visual?.BindingGeneric;
            if (generic != null)
            {
                binding.Add(generic.Children.Select(t => new XElement("text", t.Text ?? "")));
                if (generic.AppLogoOverride != null)
                {
                    var image = new XElement("image", new XAttribute("placement", "appLogoOverride"),
                        new XAttribute("src", generic.AppLogoOverride.Source ?? ""));
                    if (generic.AppLogoOverride.HintCrop != ToastGenericAppLogoCrop.Default)
                    {
                        image.Add(new XAttribute("hint-crop", generic.AppLogoOverride.HintCrop.ToString().ToLower()));
                    }
                    binding.Add(image);
                }
            }
            var toast = new XElement("toast", new XElement("visual", binding));
            if (Launch != null)
            {
                toast.Add(new XAttribute("launch", Launch));
            }
            if (Duration == ToastDuration.Long)
            {
                toast.Add(new XAttribute("duration", "long"));
            }
            if (Actions != null)
            {
                toast.Add(new XElement("actions", Actions.Buttons.Select(b =>
                    new XElement("action", new XAttribute("content", b.Content ?? ""), new XAttribute("arguments", b.Arguments ?? "")))));
            }
            return toast.ToString(SaveOptions.DisableFormatting);
        }
    }
}
