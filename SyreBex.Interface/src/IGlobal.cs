/*
 * Global contract: refresh from a JSON string, initialise, skip to a PageType page, delete local
 * user files, and control sync messages, the sync switch query and the sync folder.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Interface
{
    public interface IGlobal
    {
        void RefreshPC(string json);

        void Init();

        void SkipToPage(PageType pageType);

        void DeleteLocalUserInfoFiles();

        void StopTaskSyncShowMessageWindow();

        void QuerySyncSwitchOpen();

        void OpenSyncFolder();
    }
}
