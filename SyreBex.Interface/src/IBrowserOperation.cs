/*
 * Contract to stop, to re-login with an Action callback, and to refresh to a given URL string.
 */
using System;

namespace SyreBex.Interface
{
    public interface IBrowserOperation
    {
        void Stop();

        void ReLogin(Action callBack);

        void RefreshUrl(string url);
    }
}
