/*
 * Shows the sync-folder warning text. The text is copied once at construction, so later changes to
 * WarningText in ShareData are not reflected.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Global;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 同步盘位置不可用的提示：文字由打开窗口的一方先写入 ShareData.UserPropertiesShow.WarningText
    /// </summary>
    public class SyncFolderWarningViewModel : BindableBase
    {
        public string WarningText { get; private set; }

        public SyncFolderWarningViewModel()
        {
            WarningText = ShareData.UserPropertiesShow.WarningText;
        }
    }
}
