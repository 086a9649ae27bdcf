/*
 * Paging parameters sent as strings, and a new instance asks for 1000 entries starting at index 0.
 */
namespace SyreBex.Model.PIMDS
{
    public class RecyContactRequest
    {
        public string pageSize
        {
            get;
            set;
        } = "1000";
        public string pageStartIdx
        {
            get;
            set;
        } = "0";
    }
}
