/*
 * Contract with three void methods: scaling by a percentage, and moving right or left.
 */
namespace SyreBex.Interface
{
    public interface IAlbumDetailDisplay
    {
        void ScaleImage(double scalePercent);

        void RightMove();

        void LeftMove();
    }
}
