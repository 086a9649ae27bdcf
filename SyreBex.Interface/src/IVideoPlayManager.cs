/*
 * Single-method contract with a parameterless Play returning void.
 */
namespace SyreBex.Interface
{
    public interface IVideoPlayManager
    {
        void Play();
    }
}
