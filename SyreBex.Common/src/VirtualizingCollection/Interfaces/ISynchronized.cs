namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
    /// <summary>
    /// Source providers tell whether they are synchronized and which object they lock on.
    /// </summary>
    public interface ISynchronized
    {
        bool IsSynchronized { get; }

        object SyncRoot { get; }
    }

    /// <summary>
    /// One page of items held by a virtualizing collection.
    /// </summary>
    public interface ISourcePage<T>
    {
    }
}
