/*
 * Adds item-based remove and replace returning an int; T stays contravariant.
 */
namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	public interface IEditableProviderItemBased<in T> : IEditableProvider<T>
	{
		int OnRemove(T item, object timestamp);
		int OnReplace(T oldItem, T newItem, object timestamp);
	}
}
