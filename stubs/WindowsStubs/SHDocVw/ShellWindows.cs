// Stand-in for the SHDocVw COM interop types (Microsoft Internet Controls, shdocvw.dll) that SyreBex.Utils's
// WindowOperaterHelper casts the Shell's ShellWindows object to. There is no Windows shell here:
// Activator.CreateInstance of its CLSID fails and the caller logs that. Only the members called.
using System.Collections;

namespace SHDocVw
{
    /// <summary>
    /// The open Explorer and Internet Explorer windows; enumerates InternetExplorer items.
    /// </summary>
    public interface ShellWindows : IEnumerable
    {
    }

    public interface InternetExplorer
    {
        string FullName { get; }

        string LocationURL { get; }

        string LocationName { get; }

        void Quit();

        void Refresh();
    }
}
