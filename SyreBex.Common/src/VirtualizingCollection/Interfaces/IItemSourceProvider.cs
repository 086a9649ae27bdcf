namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
    /// <summary>
    /// Provider of items
    /// </summary>
    public interface IItemSourceProvider<T> : IBaseSourceProvider<T>, ISynchronized
	{
		/// <summary>
		/// Tells if the item exist in the collection
		/// </summary>
		/// <param name="item">Requested item</param>
		/// <returns>True if exist, false if not</returns>
		bool Contains(T item);

        /// <summary>
        /// Asks for specific item
        /// </summary>
        /// <param name="index">Index of the requested item</param>
        /// <param name="voc">Collection object calling (in case of action)</param>
        /// <param name="usePlaceholder">Tells the method how to phrase the return, True action has to make sure that count and index are valid while return can be default(T) False return has to be valid item, but can throw ColectionPageMissException occurs if the requested item has to be loaded, throwing infomers collection to load that item, after returning default</param>
        /// <returns>Requested item</returns>
        T GetAt(int index, object voc, bool usePlaceholder);

        /// <summary>
        /// Gets fetch count. 
        /// </summary>
        /// <returns>Count</returns>
        int GetCount(bool asyncOk);
        
        /// <summary>
		/// Asks to find the specific item
		/// </summary>
		/// <param name="item">Requested item</param>
		/// <returns>Found item index, inf not project</returns>
		int IndexOf(T item);
	}
}
