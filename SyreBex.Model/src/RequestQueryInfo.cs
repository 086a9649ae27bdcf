/*
 * Request body for querying agreements: a list of QueryAgreement entries, each naming an agreement
 * type and country to look up.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SyreBex.Model
{
    /// <summary>
    /// 查询console协议请求model
    /// </summary> 
    public class RequestQueryInfo
    {
        /// <summary>
        /// The list is null until assigned.
        /// </summary>
        private List<QueryAgreement> _agrInfo;

        /// <summary>
        /// 查询协议请求参数列表
        /// </summary>
        [Browsable(true), Description("查询请求参数列表")]
        public List<QueryAgreement> agrInfo
        {
            get { return _agrInfo; }
            set { _agrInfo = value; }
        }
    }
}
