/*
 * Contract to show update reminder and download windows from an UpdateParameterModel, and to read
 * the main window state as a bool.
 */
using SyreBex.Model.UpdateModels;

namespace SyreBex.Interface
{
    public interface IUpgrade
    {
        void ShowUpdateReminderWindow(UpdateParameterModel updateParameterModel);
        void ShowUpdateDownLoadWindow(UpdateParameterModel updateParameterModel);
        bool GetMainWindowState();
    }
}
