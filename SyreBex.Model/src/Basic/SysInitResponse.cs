/*
 * Holds a result code, user status, info and forced-update strings, and two string dictionaries of
 * parameters and default toggles. It does not derive from BaseResponse and uses capitalized names.
 */
using System.Collections.Generic;

namespace SyreBex.Model.Basic
{
    /// <summary>
    /// äº§åéç½®å¼ï¼å¨ç¨æ·ç»å½çé¢åå§åæ¶è°ç¨SysInit.requestSysInit(true)è·åå¹¶æ¥åæ¾åç¸åºçæ¨¡åå½±å
    /// </summary>
    public class SysInitResponse
    {
        /// <summary>
        /// Both dictionaries stay null unless set, so check them before looking up keys.
        /// </summary>
        public int Result { get; set; }

        public string UserStatus { get; set; }
        /// <summary>
        /// Dictionaryç»æéè¿å­æ®µåè·å¾åå¼
        /// </summary>
        public Dictionary<string, string> Params { get; set; }
        /// <summary>
        /// ç¿»è¯485
        /// </summary>
        public string ForcedUpdate { get; set; }
        /// <summary>
        /// ä¸å¡ç¶æå¼å³
        /// </summary>
        public Dictionary<string,string> Toggle_Default { get; set;}
        /// <summary>
        /// ç¿»è¯473
        /// </summary>
        public string Info { get; set; }
    }
}
