namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	/// <summary>
	/// Stuff to do occasionaly
	/// </summary>
	public interface IRepeatingVirtualizationAction
	{
        /// <summary>
        /// Asks if the action is due to run
        /// </summary>
        /// <returns>Run?</returns>
        bool IsDueToRun();

        /// <summary>
        /// Tells if the action should stay in the list
        /// </summary>
        /// <returns>Keep?</returns>
        bool KeepInActionsList();
	}
}
