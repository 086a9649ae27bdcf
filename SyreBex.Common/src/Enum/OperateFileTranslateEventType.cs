/*
 * File transfer events, each tagged PCOperate with a string equal to its name: DOWNLOAD is 0,
 * DownLoadOriFileSuccess is 1 and UPLOAD is 2.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作事件--文件传输
    /// </summary>
    public enum OperateFileTranslateEventType
    {
        [OperateEvent("DOWNLOAD", BaseType = BaseCmd.PCOperate)]
        DOWNLOAD,
        [OperateEvent("DownLoadOriFileSuccess", BaseType = BaseCmd.PCOperate)]
        DownLoadOriFileSuccess,
        [OperateEvent("UPLOAD", BaseType = BaseCmd.PCOperate)]
        UPLOAD
    }
}
