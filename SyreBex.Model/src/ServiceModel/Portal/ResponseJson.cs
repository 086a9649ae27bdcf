/*
 * Login data as strings: CSRF token, user name and image, user ID, access and refresh tokens, and
 * country code.
 */
namespace SyreBex.Model.ServiceModel.Portal
{
    public class ResponseJson
    {
        public string csrfToken { get; set; }
        public string userName { get; set; }
        public string accessToken { get; set; }
        public string userImg { get; set; }
        public string userID { get; set; }
        public string refreshToken { get; set; }
        public string countryCode { get; set; }
    }
}
