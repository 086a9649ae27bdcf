/*
 * Contract with a single parameterless AutoLogin method returning nothing.
 */
namespace SyreBex.Interface
{
    public interface IAutoLogin
    {
        void AutoLogin();
    }
}
