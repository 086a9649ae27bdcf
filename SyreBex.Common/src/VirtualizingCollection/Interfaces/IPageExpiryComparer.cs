namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	/// <summary>
	/// Async operations may require to check for new items. 
	/// Since defining what new means in term of update/create can be difficult, 
	/// the collection allows for definition on how to establih wether the page
	/// has been updated after being one way or another
	/// </summary>
	public interface IPageExpiryComparer
	{
		/// <summary>
		/// Both arguments are object, so implementer and caller must agree on the timestamp type.
		/// </summary>
		bool IsUpdateValid(object pageUpdateAt, object updateAt);
	}
}
