using System.Collections.Generic;

namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
    /// <summary>
	/// Interface to allow for custom pooling of pages
	/// One way to limit memory consumption is to block reference to a large number of pages in the collection
	/// The code can take a page, or create a new one of none available
	/// </summary>
	public interface IPageReclaimer<T>
	{
		/// <summary>
		/// Tells the implementer that the page was taken from me and won't return
		/// </summary>
		/// <param name="page">Page taken</param>
		void OnPageReleased(ISourcePage<T> page);

		/// <summary>
		/// Tells the implementer that the page is being touched by some operation
		/// </summary>
		/// <param name="page"></param>
		void OnPageTouched(ISourcePage<T> page);

		/// <summary>
		/// Enables to pool pages, makeing page will be asked as replacement
		/// </summary>
		/// <param name="page">Page index</param>
		/// <param name="size">Page size</param>
		/// <returns>Ready page</returns>
		ISourcePage<T> MakePage(int page, int size);

        /// <summary>
        /// Picks the pages that can be reclaimed
        /// </summary>
        /// <param name="pages"></param>
        /// <param name="pagesNeeded">page num</param>
        /// <param name="sectionContext"></param>
        /// <returns></returns>
		IEnumerable<ISourcePage<T>> ReclaimPages(IEnumerable<ISourcePage<T>> pages, int pagesNeeded, string sectionContext);

    }
}
