/*
 * Binds the shared completed-task list code to the combined transfer-complete table. The list type
 * fixes the item, row and converter types; the item type only forwards its task.
 */
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Main;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 传输完成列表（上传与下载合并，表 TransferCompleteCloudTask）
    /// </summary>
    public class TransferTaskCompleteListViewModel : BaseCloudTaskCompleteListViewModel<TransferTaskCompleteViewModel, TransferCompleteCloudTask, TransferCompleteCloudTaskTrans>
    {
        public TransferTaskCompleteListViewModel()
        {
            // Supplies the inherited trans field with this table's converter.
            trans = new TransferCompleteCloudTaskTrans();
        }
    }

    /// <summary>
    /// 传输完成的一项
    /// </summary>
    public class TransferTaskCompleteViewModel : CloudTaskCompleteViewModel<TransferCompleteCloudTask>
    {
        /// <summary>
        /// Passes the completed task straight to the base item.
        /// </summary>
        public TransferTaskCompleteViewModel(TransferCompleteCloudTask task) : base(task)
        {
        }
    }
}
