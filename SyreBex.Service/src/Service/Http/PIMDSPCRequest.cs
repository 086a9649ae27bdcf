/*
 * Sends PIMDS requests through the PCHttpRequest<T> pipeline against PIMDSUrl, adds an
 * Authorization header, a trace id and a JSON content type to every request, and decides when an
 * answer fails CheckAT.
 */
namespace SyreBex.Service
{
    /// <summary>
    /// 联系人、日程、记事本等统计请求
    /// </summary>
    public class PIMDSPCRequest<T> : PCHttpRequest<T>
    {
        public PIMDSPCRequest() : base(InterfaceDescription.PIMDSUrl)
        {
        }

        public T HttpRequest(PIMDSType interfaceName, object postData, string method = "POST")
        {
            return base.HttpRequest(interfaceName, method, postData);
        }

        public override void SetHeaders()
        {
            base.SetHeaders();
            Headers.Add("Authorization", HttpsHeader.GetAuthorizationHeader());
            Headers.Add("x-hw-trace-id", this.TraceId);
            Headers.Add("Content-Type", "application/json;charset=UTF-8");
        }

        protected override bool CheckAT(T response)
        {
            if (StatusCode == 401)
            {
                return false;
            }
            // A 200 answer still fails when the code inside its result member is 401. The code is
            // compared through ToString, so a numeric 401 and the string "401" both match.
            return !"401".Equals(GetMemberValue(GetMemberValue(response, "result"), "code")?.ToString());
        }

        protected override bool CheckResponseForRetry(T response)
        {
            return StatusCode < 500;
        }
    }
}
