/*
 * Three subclasses that add no members and differ from CloudTask only by type name.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model.SqlTable.Main
{
    public class DownloadTask : CloudTask { }

    public class TransferCompleteCloudTask : CloudTask { }

    public class UploadTask : CloudTask { }
}
