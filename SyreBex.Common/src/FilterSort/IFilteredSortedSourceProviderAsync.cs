namespace SyreBex.Common.FilterSort
{
    /// <summary>
    /// provider that does filtering and sorting
    /// </summary>
    public interface IFilteredSortedSourceProviderAsync
    {
        /// <summary>
        /// Sorting description collection. 
        /// When notified, should reset the source
        /// </summary>
        SortDescriptionList SortDescriptionList { get; }
    }
}
