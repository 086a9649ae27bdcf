/*
 * Contract with two parameterless methods that show the about and feedback windows.
 */
namespace SyreBex.Interface
{
    public interface IMenuAction
    {
        void ShowAboutWindow();
        void ShowProblemFeedbackWindow();
    }
}
