/*
 * One failed file in a batch reply: its hash, name and uniqueId, plus an error code and message.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class FailRet
    {
        public string hash;
        public string fileName;
        public string errCode;
        public string errMsg;
        public string uniqueId;
    }
}
