using SyreBex.Common.VirtualizingCollection.Interfaces;

namespace SyreBex.Common.Virtualization.Pageing
{
    /// <summary>
    /// PreParer a page reset
    /// </summary>
    public interface IProviderPreReset
	{
		void OnBeforeReset();
	}

    /// <summary>
    /// Asynchonous reset interface
    /// </summary>
    public interface IAsyncResetProvider
	{
		/// <summary>
		/// The count comes back as a Task, so a reset can await the source instead of blocking.
		/// </summary>
		System.Threading.Tasks.Task<int> GetCountAsync();
	}

    public enum PageFetchStateEnum
    {
        Fetched,
        Placeholders
    }
}
