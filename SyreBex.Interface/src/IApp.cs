/*
 * Application-level contract covering language loading, waiting and migration windows, session
 * control, space checks, notices and page switching; all but four members return void.
 */
using System.Threading.Tasks;
using SyreBex.Common.Enum;

namespace SyreBex.Interface
{
    public interface IApp
    {
        void LoadLanguage(string language);

        /// <summary>
        /// One of two overloads: this one takes only an optional title defaulting to null, while
        /// the other also requires an int count.
        /// </summary>
        void OpenWaitingWindow(string title = null);

        void OpenWaitingWindow(int count, string title);

        void SetRemainingCount();

        void CloseWaitingWindow();

        void OpenDataMigratingWindow();

        void CloseDataMigratingWindow();

        void Init();

        void Logout();

        void Exit();

        void DirectoryNotExist();

        void ShowPortal();

        void HidePortal();

        /// <summary>
        /// Both flags default to true, so a bare call shows a message and queries space; the bool
        /// result arrives asynchronously.
        /// </summary>
        Task<bool> HasEnoughSpace(bool isShowMessage = true, bool querySpace = true);

        void ShowMask(bool isShowMask);

        bool CertifyOwnedWindow();

        /// <summary>
        /// Returns a nullable bool, so callers handle three outcomes: true, false and null.
        /// </summary>
        bool? ShowDownloadWindow();

        void ChangeModules(PageType pageType);

        void ShowPurchaseSpaceWindow();

        void ShowPurchaseSpaceMessage();

        void ShowTopBanner();

        bool ShowNotice();

        void ShowNoticeDetail();

        void HideAllNotice(NoticeTriggerType triggerType);

        void ShowUpSpaceWindow();
    }
}
