/*
 * A result code and description that the user-space response inherits.
 */
namespace SyreBex.Model.Business
{
    public class BaseBusinessResponse
    {
        public int resultCode { get; set; }

        public string resultDesc { get; set; }
    }
}
