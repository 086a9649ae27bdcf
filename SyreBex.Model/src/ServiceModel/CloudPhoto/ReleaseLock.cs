/*
 * Unlock request: the fixed cmd string plus a string-to-string pushInfo map, which is null unless
 * it is assigned.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class ReleaseLock
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.unlock";

        public Dictionary<string, string> pushInfo;
    }
}
