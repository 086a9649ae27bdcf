/*
 * Contract mapping a vertical scroll offset to a date string, and bringing an item into view by
 * index.
 */
namespace SyreBex.Interface
{
    public interface IVirtualPannel
    {
        string GetDateByMouse(double scrollOffsetY);

        void BringToViewByIndex(int index);
    }
} 
