namespace SyreBex.Common.FilterSort
{
    /// <summary>
    /// service to describe filtering and sorting
    /// </summary>
    public interface IFilterOrderDescription
    {
        /// <summary>
        /// The name of the property that the filter or ordering applies to.
        /// </summary>
        string PropertyName { get; set; }
    }
}
