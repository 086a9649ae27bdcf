/*
 * Forwards contact export to the shared ContactsManager, ignoring the argument.
 */
using SyreBex.Global;

namespace SyreBex.Portal.Business
{
    public class Contacts
    {
        public void ExportContacts(object obj)
        {
            AppManager.Instance.ContactsManager.ExportContacts();
        }
    }
}
