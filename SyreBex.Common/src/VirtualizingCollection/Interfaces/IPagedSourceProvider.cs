using SyreBex.Common.Virtualization.Pageing;

namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	/// <summary>
	/// Count is read whenever the collection checks its size, so it should be cheap to call
	/// repeatedly. Contains may throw to make the collection load data first, and the collection
	/// never asks twice with the same item. GetItemsAt takes a zero-based page and the number of
	/// items actually present. For example, with 105 items and a page size of 50, pages 0 and 1 ask
	/// for 50 each and page 2 asks for 5. IndexOf returns -1 for a missing item instead of
	/// throwing.
	/// </summary>
	public interface IPagedSourceProvider<T> : IBaseSourceProvider<T>, ISynchronized
	{
		/// <summary>
		/// The property asks for the count of the pages from the underlying data provider. 
		/// The property may be called whenever the collection needs to check the data count
		/// </summary>
		int Count { get; }

        /// <summary>
        /// Checks if collection contains item
        /// </summary>
        /// <param name="item">Item may be either one that is in the collection at some point or new item.</param>
        /// <returns>True if item is in pages</returns>
        /// <remarks>May throw exception that it needs to load the data before it can tell, this will cause data loading and subsequent collection with the item in it. Eg. the developer must make sure either Contians throws only when really needed or collection had been primed. Collection will never call Contains twice with same data, outherwise could have started loading the page the second time instaed fo immediate return</remarks>
		/// <example>Eg clasic T is class with T.Id number not set in DbCollection
        /// public override bool Contains(F item)
        /// {
		///		if(_collection==null)
		///		{
		///		 throw new NotYetSetupException("Collection has not been loaded, may not yet contains data"); ???
		///		}
		///		return _collection.Find(item.Id)!=null;
		///	 }</example>
		/// <exception cref="SourceMightContainException">Raised if the collection has not been random-filled either</exception>
		/// <exception cref="SourceStaleException">Raised when we don'tthink we have all pages in memory but we need to check. The Provider should initiate load pages and call the containing object OnReset(), throwing this exception</exception>
		bool Contains(T item);

        /// <summary>
        /// Get list of items from the source.S
        /// </summary>
        /// <param name="pageoffset">Any page, first page is page 0, page might be null</param>
        /// <param name="count">Usualy page size, but can also be shorter, should be the actual data size, eg. last item count</param>
        /// <param name="usePlaceholder">
        /// Tells the method how to phrase the return, 
        /// True action has to make sure that count and index are valid while return can be default(T)
        /// False return has to be valid item, but can throw ColectionPageMissException occurs 
        /// if the requested item has to be loaded, throwing infomers collection to load that item, 
        /// after returning default</param>
        /// <returns>Packet of items</returns>
        /// <param name="usePlaceholder">If no placeholders are used, the method must itself by asynchonous. In action type wer can care less, replacement type will block and th placeholder type can not cause ColectionPageMissException</param>
        PagedSourceItemsPacket<T> GetItemsAt(int pageoffset, int count, bool usePlaceholder);

		/// <summary>
		/// Searches item in the collection
		/// </summary>
        /// <param name="item">Item to search for</param>
		/// <returns>Index of the item or -1 if not found</returns>
		/// <remarks>I have delibarely cut off the option to throw, as this would be the task in the case returning integer, 
		/// which couldn't be communicated back to the collection anyways, also any implementation of such exception is on the conscense of the dev</remarks>
		int IndexOf(T item);
	}
}
