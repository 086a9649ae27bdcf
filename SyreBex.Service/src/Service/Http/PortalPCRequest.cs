/*
 * Sends portal requests through PCHttpRequest<T> against PortalUrl. The Authorization header is
 * added only when a user with an AT is present, and the two token-obtaining calls report that they
 * need no access token.
 */
using SyreBex.Global;

namespace SyreBex.Service
{
    /// <summary>
    /// 门户请求（授权码换AT、刷新AT、属性、任务、登出、BI日志）
    /// </summary>
    public class PortalPCRequest<T> : PCHttpRequest<T>
    {
        public PortalPCRequest() : base(InterfaceDescription.PortalUrl)
        {
        }

        public T HttpRequest(PortalInferfaceType interfaceName, object postData, string method = "POST")
        {
            return base.HttpRequest(interfaceName, method, postData);
        }

        public override void SetHeaders()
        {
            base.SetHeaders();
            Headers.Add("x-hw-trace-id", this.TraceId);
            Headers.Add("Content-Type", "application/json;charset=UTF-8");
            // When ShareData.UserInfo is null or its AT is empty, the request goes out with no
            // Authorization header at all.
            if (ShareData.UserInfo != null && !string.IsNullOrEmpty(ShareData.UserInfo.AT))
            {
                Headers.Add("Authorization", HttpsHeader.GetAuthorizationHeader());
            }
        }

        /// <summary>
        /// 换取凭证的接口自身不需要AT
        /// </summary>
        protected override bool NeedAccessToken(object interfaceName)
        {
            return !PortalInferfaceType.PortalGetATByOuthCode.Equals(interfaceName) && !PortalInferfaceType.RefreshToken.Equals(interfaceName);
        }

        protected override bool CheckAT(T response)
        {
            if (StatusCode == 401)
            {
                return false;
            }
            // The top-level code is tried first, and the code inside result only when that is
            // null, so a 401 in either shape fails CheckAT.
            object code = GetMemberValue(response, "code") ?? GetMemberValue(GetMemberValue(response, "result"), "code");
            return !"401".Equals(code?.ToString());
        }

        protected override bool CheckResponseForRetry(T response)
        {
            return StatusCode < 500;
        }
    }
}
