/*
 * One RunClaim call that takes a section context string.
 */
namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
    public interface IReclaimableService
    {
        void RunClaim(string sectionContext);
    }
}
