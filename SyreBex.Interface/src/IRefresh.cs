/*
 * Contract to refresh by URL string and to initialise a language string.
 */
namespace SyreBex.Interface
{
    public interface IRefresh
    {
        void Refresh(string url);

        void InitLanguage(string lang);
    }
}
