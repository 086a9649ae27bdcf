/*
 * Contract to initialise detail zoom state and to zoom by a double value from the scroll wheel.
 */
namespace SyreBex.Interface
{
    public interface IGalleryZoom
    {
        void InitGalleryDetailZoomStatus();

        void GalleryDetailZoomByScrollWheel(double value);
    }
}
