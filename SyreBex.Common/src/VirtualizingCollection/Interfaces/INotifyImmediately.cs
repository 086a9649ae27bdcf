namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	/// <summary>
	/// The setter lets a caller switch immediate notification on or off.
	/// </summary>
	public interface INotifyImmediately
	{
		/// <summary>
		/// Notify containing collection that the source has changed immediatelly.
		/// If the get set is used by async, collection may not immediatelly reflect a change.
		/// </summary>
		bool IsNotifyImmidiately { get; set; }
	}
}
