/*
 * Two values: UseUIThread is 0 and so the default; Background is 1.
 */
namespace SyreBex.Common.Virtualization.Actions
{
    public enum VirtualActionThreadModelEnum
	{
		UseUIThread,
		Background
    }
}
