/*
 * Identity reply made of string fields: uid, open_id, expire_in and client_id, with the expiry
 * kept as text.
 */
namespace SyreBex.Model.ServiceModel.Others
{
    public class UIDResponse
    {
        /// <summary>
        /// uid信息
        /// </summary>
        public string uid;
        public string open_id;
        public string expire_in;
        public string client_id;
    }
}
