/*
 * QueryShare is the share.query request, with scope, resource, share id, access source, owner id
 * and flag as strings. QueryShareResponse returns a code and info, together with separate
 * ShareInfo lists for owned shares and received shares.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class QueryShare
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "share.query";

        /// <summary>
        /// 分享API
        /// </summary>
        public string scope;

        public string resource;

        public string shareId;

        public string accessSource;

        public string ownerId;

        public string flag;
    }

    public class QueryShareResponse
    {
        public int code;
        public string info;
        public List<ShareInfo> ownShareList;
        public List<ShareInfo> recShareList;
    }
}
