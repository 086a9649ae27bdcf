namespace SyreBex.Service.ModelOperationHelper.OperationLog
{
    /// <summary>
    /// 同步盘说明文档复制到同步盘根目录的维护日志（UpLogType.CopySyncDiskDocument）字段
    /// </summary>
    public class CopySyncDiskDocumentUpLogModel
    {
        /// <summary>
        /// 复制结果
        /// </summary>
        public string CopySyncDiskDocument { get; set; }
    }
}
