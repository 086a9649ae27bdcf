using System.Collections.Generic;

namespace SyreBex.Model.Basic
{
    /// <summary>
    /// opRecordList is null when the reply has no records.
    /// </summary>
    public class GetLastOperationResponse : BaseResponse
    {
        public List<OpRecord> opRecordList { get; set; }
    }

    /// <summary>
    /// createTime is a long and extend is a raw string that has to be parsed separately.
    /// </summary>
    public class Operation
    {
        /// <summary>
        /// ä¸ä¼ /ä¸è½½ï¼å è¡¨ï¼å°è¡¨ï¼æä¼ ææå¤±è´¥æä½çæ¶é´
        /// </summary>
        public long createTime { get; set; }
        /// <summary>
        /// ä¸ä¼ /ä¸è½½ï¼å°è¡¨/å è¡¨
        /// </summary>
        public int operationType { get; set; }
        /// <summary>
        /// 1-æå¡/ç¸å/è§é¢/é³ä¹ç­ä¸å¡ç±»å
        /// </summary>
        public int dataType { get; set; }
        /// <summary>
        /// {"successCnt":10, "failCnt":4,"serviceId":1003} //æä½æååä¸çæä½ä¸ªæ°,å¦<br/>
        /// "ä¸è½½1024ä¸ªå¾ç¯ï¼æå70ä¸ªä¸è½½"--å°è¡¨åºç¨;â200ä¸¤ä¸çä¸è½½å®æâï¼åºå¤è¾å¥å¤±è´¥50ä¾--äºç©ºé´ç¸å;"æå10ä¸ªæä»¶å ä¸æå50ä¸ªè§é¢æä»¶å "--SDè§£æ
        /// <br/>
        /// failCnt ðr successCnt æ¹ä¸ºä»¥ä¸ä¸ä¸ªå­æ®µï¼
        /// SWITCH_OFFLIE_CNT ðr OFF_SERVICE_CNT = "offServiceCnt"; å¼å³ç¦»çº¿çæ­£å¸¸å¾ç
        /// <br/>
        /// SWITCH_OFFLIE_CNT_SDCARD ðr OFF_SERVICE_CNT_SDCARD = "offServiceCntSd";å¼å³ç¦»çº¿SDå¡æ­£å¸¸å¾ç
        /// <br/>
        /// SWITCH_OFFLIE_CART_SIZE ðr OFF_SERVICE_CNT_SIZE = "offServiceCntSize"; å¼å³ç¦»çº¿å¤§å°
        /// <br/>
        /// SWITCH_APPMICRO_CNT ðr RECYC_INCRATIO_CNT = "recyclIncrBackupSrvCnt";å¦æä¸ºä¸ååå¨éå¿åæå ä¸å¤è¿å
        /// </summary>
        public string extend { get; set; }
    }


    /// <summary>
    /// RequestGetLastOperation2æ¥å£è°ç¨åå§æ¥æ¶è®¾å¤æä½è®°å½OpRecordå¯¹è±¡ç»æ
    /// </summary>
    public class OpRecord
    {
        /// <summary>
        /// All fields are optional; missing strings are null and missing ints are 0.
        /// </summary>
        public string deviceId { get; set; }

        public int deviceType { get; set; }

        public string terminalType { get; set; }

        public string aliasName { get; set; }

        public string devDisplayName { get; set; }

        /// <summary>
        /// opCNT is a string and needs parsing before it can be used as a number.
        /// </summary>
        public string opTimeTag { get; set; }

        /// <summary>
        /// ä¸å¡ç±»å
        /// </summary>
        public int dataType { get; set; }

        /// <summary>
        /// ä¸è¡¨æä½çç±»å
        /// </summary>
        public string opType { get; set; }

        /// <summary>
        /// ä¸æä½çæ°é
        /// </summary>
        public string opCNT { get; set; }

        /// <summary>
        /// ä¸æä½æè¿°
        /// </summary>
        public string opDesc { get; set; }

        /// <summary>
        /// æ´°æ°æ¶é´(yyyy-MM-dd:HH:mm:ss)
        /// </summary>
        public string lastUpdateTime { get; set; }
        /// <summary>
        /// è®¾å¤åç±»ï¼pcã³çæºæ¶äºº
        /// </summary>
        public string deviceCategory { get; set; }
    }

}
