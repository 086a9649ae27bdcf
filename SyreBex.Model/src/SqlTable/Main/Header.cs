/*
 * Request header data object whose members wrap private fields. protocol_version and compress_mode
 * start as "1", appid and serviceid start with fixed identifiers, hmac and servicetag start empty,
 * and timestamp starts at 0.
 */
namespace SyreBex.Model.SqlTable.Main
{
    public class Header
    {
        public string protocol_version { get { return _protocol_version; } set { _protocol_version = value; } }
        /// <summary>
        /// chifer and requestid have no initializer, so they read as null until assigned.
        /// </summary>
        public string chifer { get { return _chifer; } set { _chifer = value; } }
        public string requestid { get { return _requestid; } set { _requestid = value; } }
        public string appid { get { return _appid; } set { _appid = value; } }
        public string hmac { get { return _hmac; } set { _hmac = value; } }
        public string servicetag { get { return _servicetag; } set { _servicetag = value; } }
        public string compress_mode { get { return _compress_mode; } set { _compress_mode = value; } }
        public string serviceid { get { return _serviceid; } set { _serviceid = value; } }
        public long timestamp { get { return _timestamp; } set { _timestamp = value; } }

        private string _protocol_version = "1";
        private string _chifer;
        private string _requestid;
        private string _appid = "<APP_ID>";
        private string _hmac = "";
        private string _servicetag = "";
        private string _compress_mode = "1";
        private string _serviceid = "<SERVICE_ID>";
        private long _timestamp = 0;
    }
}
