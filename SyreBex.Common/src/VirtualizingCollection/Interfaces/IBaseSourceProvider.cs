namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	/// <summary>
	/// Every provider variant gets OnReset and ISynchronized through this base interface.
	/// </summary>
	public interface IBaseSourceProvider<T> : ISynchronized
	{
		/// <summary>
		/// Notifyf provider to reset it's operations (This occurs if something goes radically wrong with collection eg. during FetchAsync)
		/// </summary>
		/// <param name="count">Current count used by underlying collection</param>
		void OnReset(int count);
	}
}
