/*
 * Single-method contract that receives the portal's current URL as a string.
 */
namespace SyreBex.Interface
{
    public interface IPortalControl
    {
        void PortalCurrentUrlChange(string url);
    }
}
