

/*
 * A result code and info text that several response classes inherit.
 */
namespace SyreBex.Model.Basic
{
    public class BaseResponse
    {
        public int result { get; set; }
        public string info { get; set; }
    }
}
