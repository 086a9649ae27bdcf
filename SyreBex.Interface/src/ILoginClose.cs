/*
 * Contract to close login and to open an agreement from a title and a services string.
 */
namespace SyreBex.Interface
{
    public interface ILoginClose
    {
        void LoginClose();

        void OpenAgreement(string title, string services);
    }
}
