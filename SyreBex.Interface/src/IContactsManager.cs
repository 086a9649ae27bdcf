/*
 * Single-method contract exposing a parameterless ExportContacts returning void.
 */
namespace SyreBex.Interface
{
	public interface IContactsManager
	{
		void ExportContacts();
	}
}
