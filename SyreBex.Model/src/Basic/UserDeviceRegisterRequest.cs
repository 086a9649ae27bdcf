/*
 * Carries a history device type and id plus a push token. The token defaults to the literal
 * "pushToken", and the id stays null until it is set.
 */
namespace SyreBex.Model.Basic
{
    public class UserDeviceRegisterRequest
    {
        /// <summary>
        /// è®¾å¤ç±»å
        /// </summary>
        public int historyDeviceType { get; set; }

        /// <summary>
        /// å½åç»å½äººè®¾å¤IDï¼æç»ä¸éè¦è®¾ç½®äºå°DEVICEIDè¿è¡ä¸ä¼ ãå¨åæ­¢ç»å½æ¶ï¼å¿é¡»ä¸éä¸å¼
        /// </summary>
        public string historyDeviceId { get; set; }

        /// <summary>
        /// æ¯tokenå­æ®µ=è®¾å¤IDï¼å®éä¹å°±æ¯çè®¾å¤ID
        /// </summary>
        public string pushToken { get; set; } = "pushToken";
    }
}
