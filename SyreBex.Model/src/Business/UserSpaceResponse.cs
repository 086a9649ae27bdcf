using System.Collections.Generic;

namespace SyreBex.Model.Business
{
    /// <summary>
    /// Space reply; the totals arrive as strings, so parse them before doing arithmetic or
    /// comparisons.
    /// </summary>
    public class UserSpaceResponse : BaseBusinessResponse
    {
        /// <summary>
        /// äºç©ºé´æ»éï¼åä½MB
        /// </summary>
        public string totalSpace { get; set; }
        /// <summary>
        /// å¥é¤å°æé´
        /// </summary>
        public string packageEndTime { get; set; }
        /// <summary>
        /// æ¯å¦æç»´ï¼0è¡¨ç¤ºæç»´, 1è¡¨ç¤ºæç»´
        /// </summary>
        public int isMonthPay { get; set; }
        /// <summary>
        /// å·²ç¨äºç©ºé´æ»éï¼åä½MB
        /// </summary>
        public string usedSpace { get; set; }
        /// <summary>
        /// ç¨æ·ç©ºé´ä½¿ç¨æåµ
        /// </summary>
        public List<UsedSpace> userSpace { get; set; }

        /// <summary>
        /// Holds the same string-typed space value that the per-service entries use.
        /// </summary>
        public string serviceSpace { get; set; }
    }

    /// <summary>
    /// One service's usage; the space is a string and the counts are ints, and deviceSpace may be
    /// null if the reply leaves it out.
    /// </summary>
    public class UsedSpace
    {
        /// <summary>
        /// æäºä¸å¡çç±»å
        /// </summary>
        public int serviceType { get; set; }
        /// <summary>
        /// æç»çæ¬ï¼æ¯å¦ä¸ºå¢éå¤ä»½
        /// </summary>
        public string serviceVersion { get; set; }
        /// <summary>
        /// å¨æäºä¸å¡ä¸å·²ç¨ç©ºé´, åä½Byte
        /// </summary>
        public string serviceSpace { get; set; }

        public string serviceDisplayName { get; set; }

        /// <summary>
        /// Default 0 when the field is absent, which is the same value as an actual count of zero.
        /// </summary>
        public int serviceCNT { get; set; }

        public int serviceNormalCNT { get; set; }

        public int serviceRecycleCNT { get; set; }

        /// <summary>
        /// ä¸å¡å¨ä¸ªè®¾å¤ä¸çä½¿ç¨æåµ
        /// </summary>
        public List<DeviceSpace> deviceSpace { get; set; }
    }

    /// <summary>
    /// Usage of one service on one device; serviceSpace is a string and must be parsed.
    /// </summary>
    public class DeviceSpace
    {
        /// <summary>
        /// è®¾å¤ID
        /// </summary>
        public string deviceId { get; set; }
        /// <summary>
        /// è®¾å¤ç±»å
        /// </summary>
        public int deviceType { get; set; }

        public string deviceDisplayName { get; set; }
        /// <summary>
        /// å¨ä¸ªè®¾å¤ä¸å·²ç¨ç©ºé´ï¼åä½Byte
        /// </summary>
        public string serviceSpace { get; set; }

        public int serviceCNT { get; set; }
    }
}
