using System.Threading.Tasks;

namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	/// <summary>
	/// This is the async counterpart of IItemSourceProvider: Count and GetAt return tasks, and
	/// there is no Contains. ISynchronized already comes through IBaseSourceProvider, so listing it
	/// again has no effect.
	/// </summary>
	public interface IItemSourceProviderAsync<T> : IBaseSourceProvider<T>, ISynchronized
	{
		/// <summary>
		/// Gets fetch count. 
		/// </summary>
		Task<int> Count { get; }

		/// <summary>
		/// Asks for specific item
		/// </summary>
		/// <param name="index">Index of the requested item</param>
		/// <param name="voc">Collection object calling (in case of action)</param>
		/// <param name="usePlaceholder">Tells the method how to phrase the return, True action has to make sure that count and index are valid while return can be default(T) False return has to be valid item, but can throw ColectionPageMissException occurs if the requested item has to be loaded, throwing infomers collection to load that item, after returning default</param>
		/// <returns>Requested item</returns>
		Task<T> GetAt(int index, object voc, bool usePlaceholder);

		/// <summary>
		/// GetPlaceHolder
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		T GetPlaceHolder(int index);

		/// <summary>
		/// Asks to find the specific item
		/// </summary>
		/// <param name="item">Requested item</param>
		/// <returns>Found item index, inf not project</returns>
		Task<int> IndexOf(T item);
    }
}
