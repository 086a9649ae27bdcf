/*
 * Contract with two string-argument methods, LoadedPage and CloseUpPage.
 */
namespace SyreBex.Interface
{
    public interface IPurchaseSpace
    {
        void LoadedPage(string pageName);

        void CloseUpPage(string param);
    }
}
