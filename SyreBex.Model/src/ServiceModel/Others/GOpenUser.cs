/*
 * User profile fields: open ID, head picture URL and display name, all as strings.
 */
namespace SyreBex.Model.ServiceModel.Others
{
    public class GOpenUser
    {
        public string openID;
        public string headPictureURL;
        public string displayName;
    }
}
