/*
 * Single-method contract that opens a local path and returns a bool.
 */
namespace SyreBex.Interface
{
    public interface ISuccessTaskAction
    {
        bool Open(string localPath);
    }
}
