/*
 * Report payload for an update event: an operation type string plus a nested UpdateLogInfo holding
 * device identifiers, client and version ids, a description, an app id, a device name and a total
 * time. Every field is a string, including totalTime, so callers format numbers and durations
 * themselves before filling it.
 */
namespace SyreBex.Model
{
    /// <summary>
    /// UpdateReportLog结构
    /// </summary>
    public class UpdateReportLog
    {
        private string _operateType;

        /// <summary>
        /// updateLog is null until assigned, and a report built without one carries only
        /// operateType.
        /// </summary>
        private UpdateLogInfo _updateLog;

        public string operateType
        {
            get { return _operateType; }
            set { _operateType = value; }
        }

        public UpdateLogInfo updateLog
        {
            get { return _updateLog; }
            set { _updateLog = value; }
        }

        /// <summary>
        /// UpdateLog结构
        /// </summary>
        public class UpdateLogInfo
        {
            /// <summary>
            /// deviceId and udid are separate values, and nothing here derives one from the other.
            /// </summary>
            private string _deviceId;

            private string _udid;

            private string _clientversion;

            private string _versionID;

            private string _descinfo;

            private string _appid;

            private string _deviceName;

            /// <summary>
            /// totalTime is text, so its unit and format are whatever the caller writes.
            /// </summary>
            private string _totalTime;

            public string deviceId
            {
                get { return _deviceId; }
                set { _deviceId = value; }
            }

            public string udid
            {
                get { return _udid; }
                set { _udid = value; }
            }

            public string clientversion
            {
                get { return _clientversion; }
                set { _clientversion = value; }
            }

            public string versionID
            {
                get { return _versionID; }
                set { _versionID = value; }
            }

            public string descinfo
            {
                get { return _descinfo; }
                set { _descinfo = value; }
            }

            public string appid
            {
                get { return _appid; }
                set { _appid = value; }
            }

            public string deviceName
            {
                get { return _deviceName; }
                set { _deviceName = value; }
            }

            public string totalTime
            {
                get { return _totalTime; }
                set { _totalTime = value; }
            }
        }
    }
}
