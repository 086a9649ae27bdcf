/*
 * Contract for showing an error built from a title string and a message string.
 */
namespace SyreBex.Interface
{
    public interface IAutoLoginOperation
    {
        void ShowErrorMessage(string title, string message);
    }
}
