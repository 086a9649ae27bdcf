namespace SyreBex.Model.CBS
{
    /// <summary>
    /// cmd 22 goes with QueryAllBackupRecordReq.
    /// </summary>
    public class QueryAllBackUpRequest
    {
        /// <summary>
        /// 协议cmd
        /// </summary>
        public int cmd = 22;

        /// <summary>
        /// 协议info
        /// </summary>
        public string info = "QueryAllBackupRecordReq";
    }
}
