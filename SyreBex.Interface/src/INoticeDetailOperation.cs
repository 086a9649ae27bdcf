/*
 * Single-method contract passing a string argument to ButtonOperation.
 */
namespace SyreBex.Interface
{
    public interface INoticeDetailOperation
    {
        void ButtonOperation(string obj);
    }
}
