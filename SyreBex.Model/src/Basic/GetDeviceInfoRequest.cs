namespace SyreBex.Model.Basic
{
    /// <summary>
    /// Device list query; both ints default to 0 when not set, so deviceStatus is sent as 0 unless
    /// the caller assigns it.
    /// </summary>
    public class GetDeviceInfoRequest
    {
        /// <summary>
        /// å½åCC(PCç«¯,æºæ¢°äºº) P1ï¼P2ä¸éè¦è®¾ç½®
        /// </summary>
        public int clientType { get; set; }
        /// <summary>
        /// å¼å¯è¯¥å­æ®µåï¼æ¥è¯¢ç»æä¸­ç¶æä¸ºæä¼ çè®¾å¤ï¼åä¸è¡¨ç¤ºæ¥è¯¢å¨é¨è®¾å¤ï¼åé¨åè¡¨ç¤ºå¨é¨è®¾å¤ã<br/>
        /// 1è¡¨ç¤ºå¨çº¿,0è¡¨ç¤ºç¦»çº¿
        /// </summary>
        public int deviceStatus { get; set; }
    }
}
