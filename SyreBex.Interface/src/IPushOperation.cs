/*
 * Single-method contract returning the online status as a bool.
 */
namespace SyreBex.Interface
{
    public interface IPushOperation
    {
        bool GetOnLineStatus();
    }
}
