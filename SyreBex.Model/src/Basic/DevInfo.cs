namespace SyreBex.Model.Basic
{
    /// <summary>
    /// æ ¹æ®çªå£å±ç¤ºéæ±éè®¾å¤åè¡¨ï¼å¯¹CBSè¿åç æå­æ®µè¿è¡ææ¬è°ä¼
    /// </summary>
    public class DevInfo
    {
        /// <summary>
        /// è®¾å¤å
        /// </summary>
        public string deviceId { get; set; }
        /// <summary>
        /// è®¾å¤ç±»å,0x0000:PC(PCç«¯CC, BackUpTool),0x0006:æºæ¢°äºº
        /// </summary>
        public int deviceType { get; set; }

        /// <summary>
        /// Stays null when the reply has no alias, so fall back to another name field before
        /// displaying.
        /// </summary>
        public string deviceAliasName { get; set; }
        /// <summary>
        /// PCç«¯CC(BackUpTool) :"WINDOWS"; æºæ¢°äºº,"IPQ808x"
        /// </summary>
        public string terminalType { get; set; }

        public string devDisplayName { get; set; }

        public string emuiVersion { get; set; }

        public string appVersion { get; set; }

        public string logoutTime { get; set; }

        public string pushToken { get; set; }

    }
}
