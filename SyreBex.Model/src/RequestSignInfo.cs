/*
 * Request body for signing agreements: a list of SignAgreement entries, each carrying type,
 * country, language and the user's choice.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SyreBex.Model
{
    /// <summary>
    /// 用户签署协议请求model
    /// </summary>
    public class RequestSignInfo
    {
        /// <summary>
        /// The list is null until assigned.
        /// </summary>
        private List<SignAgreement> _signInfo;
        /// <summary>
        /// 签署协议请求参数列表
        /// </summary>
        [Browsable(true), Description("签署请求参数列表")]
        public List<SignAgreement> signInfo
        {
            get { return _signInfo; }
            set { _signInfo = value; }
        }
    }
}
