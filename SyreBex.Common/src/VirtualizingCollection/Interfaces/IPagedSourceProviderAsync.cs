using System.Threading.Tasks;
using SyreBex.Common.Virtualization.Pageing;

namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	/// <summary>
	/// This extends the synchronous IPagedSourceProvider&lt;T&gt;, so an implementer supplies
	/// Count, Contains, GetItemsAt and IndexOf as well as their async versions. IBaseSourceProvider
	/// and ISynchronized already arrive through that parent, so listing them again changes nothing.
	/// Pages are numbered from 0, and IndexOfAsync reports a missing item as -1 rather than
	/// throwing. GetPlaceHolder receives index, page and offset together, so an implementer has all
	/// three positions of a missing slot.
	/// </summary>
	public interface IPagedSourceProviderAsync<T> : IPagedSourceProvider<T>, IBaseSourceProvider<T>, ISynchronized
	{
		/// <summary>
		///		Checks if collection contains item
		/// </summary>
		/// <param name="item">Item may be either one that is in the collection at some point or new item.</param>
		/// <returns>True if item is in pages</returns>
		/// <remarks>May throw exception that it needs to load the data before it can tell, this will cause data loading and subsequent collection with the item in it. Eg. the developer must make sure either Contians throws only when really needed or collection had been primed. Collection will never call Contains twice with same data, outherwise could have started loading the page the second time instaed fo immediate return</remarks>
		/// <example>
		///  public override bool Contains(F item)
		///	 {
		///		if(_collection==null)
		///		{
		///		 throw new NotYetSetupException("Collection has not been loaded, may not yet contains data"); ???
		///		}
		///		return _collection.Find(item.Id)!=null;
		///	 }
		/// </example>
		/// <exception cref="SourceMightContainException">Raised if the collection has not been random-filled either</exception>
		/// <exception cref="SourceStaleException">Raised when we don'tthink we have all pages in memory but we need to check. The Provider should initiate load pages and call the containing object OnReset(), throwing this exception</exception>
		Task<bool> ContainsAsync(T item);

		/// <summary>
		/// Gets count of the collection
		/// </summary>
		/// <returns></returns>
		Task<int> GetCountAsync();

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
		/// <remarks>No FetchAsync or GetFetchCount based on the fact I don't belive that there is a true implementaton where one would be used but not other</remarks>
		Task<PagedSourceItemsPacket<T>> GetItemsAtAsync(int pageoffset, int count, bool usePlaceholder);

		/// <summary>
		/// If the particular page is missing, collection will show placeholder containing PlaceholderData class which will present information allowing to eventually create 
		/// </summary>
		/// <param name="index"></param>
		/// <param name="page"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		T GetPlaceHolder(int index, int page, int offset);

        /// <summary>
        /// Searches item in the collection
        /// </summary>
        /// <param name="item">Item to search</param>
		/// <returns>Index of the item or -1 if not found</returns>
		/// <remarks>I have delibarely cut off the option to throw, as this would be the task in the case returning integer, which couldn't be communicated back to the collection anyways</remarks>
		Task<int> IndexOfAsync(T item);
	}
}
