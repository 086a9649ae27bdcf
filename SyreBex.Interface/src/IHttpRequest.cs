/*
 * Contract for anything that yields a response as a string; AHttpRequest implements it.
 */
namespace SyreBex.Interface
{
    public interface IHttpRequest
    {
        string GetResponse();
    }
}
