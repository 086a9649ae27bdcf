/*
 * Adds a public string-to-string map field to the inherited result code and info.
 */
using System.Collections.Generic;

namespace SyreBex.Model.Basic
{
    public class GetUserRegisterResponse : BaseResponse
    {

        /// <summary>
        /// {key:"id"}ï¼key-CBSå­æ®µåç§°ï¼value-ç¨æ·ææ°å¼
        /// </summary>
        public Dictionary<string, string> resultMap;
    }
}
