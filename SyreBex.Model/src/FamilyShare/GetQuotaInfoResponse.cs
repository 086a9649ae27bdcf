/*
 * Response envelope whose body is an untyped string-to-object map, so callers must look up keys
 * and convert each value themselves, while retCode and retDesc report the outcome.
 */
using System.Collections.Generic;

namespace SyreBex.Model.FamilyShare
{
    public class GetQuotaInfoResponse
    {
        /// <summary>
        /// 返回结果 0表示成功,其它为失败. 
        /// </summary>
        public int retCode { get; set; }

        /// <summary>
        /// 详细的请求失败原因 
        /// </summary>
        public string retDesc { get; set; }

        public Dictionary<string, object> retBody
        {
            get;
            set;
        }
    }
}
