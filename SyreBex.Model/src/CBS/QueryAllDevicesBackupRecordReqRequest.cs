/*
 * A fixed command number, 36, with a matching info string.
 */
namespace SyreBex.Model.CBS
{
    public class QueryAllDevicesBackupRecordReqRequest
    {
        public int cmd = 36;

        public string info = "QueryAllDevicesBackupRecordReq";
    }
}
