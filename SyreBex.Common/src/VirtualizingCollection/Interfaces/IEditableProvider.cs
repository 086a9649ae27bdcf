/*
 * Append, insert and replace callbacks, each given a timestamp object; T is contravariant.
 */
namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	public interface IEditableProvider<in T>
	{
		int OnAppend(T item, object timestamp);
		void OnInsert(int index, T item, object timestamp);
		void OnReplace(int index, T oldItem, T newItem, object timestamp);
	}
}
