namespace SyreBex.Model.ServiceModel.Portal
{
    /// <summary>
    /// Request body for exchanging an authorization code for tokens; the traceId is sent with the
    /// request.
    /// </summary>
    public class GetATByAuthCodeRequest
    {
        /// <summary>
        /// 请求id
        /// </summary>
        public string traceId { get; set; }
        
        /// <summary>
        /// 授权码
        /// </summary>
        public string authorizationCode { get; set; }
    }
}
