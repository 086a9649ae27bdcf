/*
 * Contract to play a MediaModel, pause, end, and delete by a paths string.
 */
using SyreBex.Model;

namespace SyreBex.Interface
{
    public interface ISoundPlayManager
    {
        void Play(MediaModel model);

        void Pause();

        void Delete(string paths);

        void End();
    }
}
