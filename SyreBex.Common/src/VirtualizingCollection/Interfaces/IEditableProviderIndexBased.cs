/*
 * Adds index-based remove and replace that return an item, which keeps T invariant.
 */
namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	public interface IEditableProviderIndexBased<T> : IEditableProvider<T>
	{
		T OnRemove(int index, object timestamp);
		T OnReplace(int index, T newItem, object timestamp);
	}
}
