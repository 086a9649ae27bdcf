/*
 * Defines one subclass of CloudSpaceDetailShow for each cloud space category. Each constructor
 * sets Type and fills the titles and the button text from application resources, collapsing the
 * second title or the button where a category has none. These constructors need
 * Application.Current to be set and every key to be present, because FindResource throws when a
 * key is missing, and the as-string cast gives null when a resource is not a string. The
 * harassment-interception, message and phone categories share a red DeleteAll button.
 */
using System.Windows;
using SyreBex.Common.Enum;
using System.Windows.Media;

namespace SyreBex.Model.CloudSpaceManagement
{
    /// <summary>
    /// Harassment-interception view: the shared selected-size title, no second title, and a red
    /// DeleteAll button.
    /// </summary>
    public class HarassmentInterceptionDetailShow : CloudSpaceDetailShow
    {
        public HarassmentInterceptionDetailShow()
        {
            this.Type = CloudSpaceType.HarassmentInterception;
            this.FirstTitle = Application.Current.FindResource("SelectedSpaceSize") as string;
            this.SecondIsShow = Visibility.Collapsed;
            this.DetailButton = (Application.Current.FindResource("DeleteAll") as string);
            // BrushConverter parses the hex colour into a new brush each time an instance is
            // built.
            this.ButtonColor = (Brush)new BrushConverter().ConvertFromString("#FA2A2D");
        }
    }
    /// <summary>
    /// The Wlan view shows only its title, and both the second title and the button are collapsed.
    /// </summary>
    public class WlanDetailShow : CloudSpaceDetailShow
    {
        public WlanDetailShow()
        {
            this.Type = CloudSpaceType.Wlan;
            // ToUpper uses the current culture's casing, and no other category changes the case of
            // its title.
            this.FirstTitle = (Application.Current.FindResource("SpaceManagement_Wlan") as string).ToUpper();
            this.SecondIsShow = Visibility.Collapsed;
            this.ButtonIsShow = Visibility.Collapsed;
        }
    }
    /// <summary>
    /// The browser view has two titles of its own and no button.
    /// </summary>
    public class BrowserDetailShow : CloudSpaceDetailShow
    {
        public BrowserDetailShow()
        {
            this.Type = CloudSpaceType.BrowserData;
            this.FirstTitle = (Application.Current.FindResource("BrowserFirTitle") as string);
            this.SecondTitle = (Application.Current.FindResource("BrowserSecTitle") as string);
            this.ButtonIsShow = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// The cloud disk view shares both titles with the gallery view and differs from it only in the
    /// button text.
    /// </summary>
    public class CloudDiskDetailShow : CloudSpaceDetailShow
    {
        public CloudDiskDetailShow()
        {
            this.Type = CloudSpaceType.CloudDisk;
            this.FirstTitle = Application.Current.FindResource("SelectedSpaceSize") as string;
            this.SecondTitle = Application.Current.FindResource("SelectedDeteled") as string;
            this.DetailButton = (Application.Current.FindResource("CollectionButtonText") as string);
        }
    }

    /// <summary>
    /// The cloud backup view hides the second title and the button, and it is the only class here
    /// that sets DetailVisiblity to Visible.
    /// </summary>
    public class CloudBackUpDetailShow : CloudSpaceDetailShow
    {
        public CloudBackUpDetailShow()
        {
            this.Type = CloudSpaceType.CloudBackUp;
            this.FirstTitle = Application.Current.FindResource("SelectedSpaceSize") as string;
            this.SecondIsShow = Visibility.Collapsed;
            this.ButtonIsShow = Visibility.Collapsed;
            this.DetailVisiblity = Visibility.Visible;
        }
    }

    /// <summary>
    /// The calendar view shows only its own title.
    /// </summary>
    public class CalendarDetailShow : CloudSpaceDetailShow
    {
        public CalendarDetailShow()
        {
            this.Type = CloudSpaceType.Calendar;
            this.FirstTitle = Application.Current.FindResource("CalendarFirTitle") as string;
            this.SecondIsShow = Visibility.Collapsed;
            this.ButtonIsShow = Visibility.Collapsed;            
        }
    }
    /// <summary>
    /// The message view matches the harassment-interception view except for its first title.
    /// </summary>
    public class MessageDetailShow : CloudSpaceDetailShow
    {
        public MessageDetailShow()
        {
            this.Type = CloudSpaceType.Message;
            this.FirstTitle = Application.Current.FindResource("MessageFirTitle") as string;
            this.SecondIsShow = Visibility.Collapsed;
            this.DetailButton = (Application.Current.FindResource("DeleteAll") as string);
            this.ButtonColor = (Brush)new BrushConverter().ConvertFromString("#FA2A2D");

        }
    }

    /// <summary>
    /// The phone view follows the same red DeleteAll pattern, with its own first title.
    /// </summary>
    public class PhoneDetailShow : CloudSpaceDetailShow
    {
        public PhoneDetailShow()
        {
            this.Type = CloudSpaceType.Phone;
            this.FirstTitle = Application.Current.FindResource("SpaceManagement_Phone") as string;
            this.SecondIsShow = Visibility.Collapsed;
            this.DetailButton = (Application.Current.FindResource("DeleteAll") as string);
            this.ButtonColor = (Brush)new BrushConverter().ConvertFromString("#FA2A2D");

        }
    }

    /// <summary>
    /// The contacts view pairs its own title with the shared deleted-item second title.
    /// </summary>
    public class ContactDetailShow : CloudSpaceDetailShow
    {
        public ContactDetailShow()
        {
            this.Type = CloudSpaceType.Contacts;
            this.FirstTitle = Application.Current.FindResource("SpaceManagement_Contact") as string;
            this.SecondTitle = Application.Current.FindResource("SelectedDeteled") as string;
            this.DetailButton = (Application.Current.FindResource("ContactButtonText") as string);
        }
    }

    /// <summary>
    /// The recorder view reads its button text from the resource key RecorderBuutonText, so the
    /// resource must use exactly that spelling.
    /// </summary>
    public class RecorderDetailShow : CloudSpaceDetailShow
    {
        public RecorderDetailShow()
        {
            this.Type = CloudSpaceType.Recorder;
            this.FirstTitle = Application.Current.FindResource("SelectedSpaceSize") as string;
            this.SecondTitle = Application.Current.FindResource("RecorderSecTitle") as string;            
            this.DetailButton = (Application.Current.FindResource("RecorderBuutonText") as string);
        }
    }

    /// <summary>
    /// The notepad view takes its second title from the SpaceManagement_Notepad resource.
    /// </summary>
    public class NotepadDetailShow : CloudSpaceDetailShow
    {
        public NotepadDetailShow()
        {
            this.Type = CloudSpaceType.Notepad;
            this.FirstTitle = Application.Current.FindResource("SelectedSpaceSize") as string;
            this.SecondTitle = Application.Current.FindResource("SpaceManagement_Notepad") as string;
            this.DetailButton = (Application.Current.FindResource("NotepadButtonText") as string);
        }
    }

    /// <summary>
    /// The gallery view's type is the enum member CloudSpaceType.Gallry, spelled as it stands.
    /// </summary>
    public class GalleryDetailShow : CloudSpaceDetailShow
    {
        public GalleryDetailShow()
        {
            this.Type = CloudSpaceType.Gallry;
            this.FirstTitle = Application.Current.FindResource("SelectedSpaceSize") as string;
            this.SecondTitle = Application.Current.FindResource("SelectedDeteled") as string;
            this.DetailButton = (Application.Current.FindResource("GalleryButtonText") as string);
        }
    }
}
