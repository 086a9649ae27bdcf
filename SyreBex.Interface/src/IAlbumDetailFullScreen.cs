/*
 * Contract of three void callbacks; IsVideoPlaying takes the playing state as a bool and returns
 * nothing.
 */
namespace SyreBex.Interface
{
    public interface IAlbumDetailFullScreen
    {
        void EscFullScreen();

        void IsVideoPlaying(bool isPlaying);

        void CloseFullScreen();
    }
}
