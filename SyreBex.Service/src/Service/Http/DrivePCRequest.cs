/*
 * Sends Drive REST requests to the sync server base address with a Bearer token from the current
 * user's AT in ShareData; GET is the default verb. Token rejection and retries depend only on the
 * HTTP status: 401 means the token was rejected, and any 5xx status asks for a retry.
 */
using SyreBex.Global;

namespace SyreBex.Service
{
    /// <summary>
    /// 同步盘（Drive）REST请求：Bearer AT，地址多为调用方给出的路径（含查询串）
    /// </summary>
    public class DrivePCRequest<T> : PCHttpRequest<T>
    {
        public DrivePCRequest() : base(InterfaceDescription.SyncServerUrl)
        {
        }

        public T HttpRequest(DriveRequestType interfaceName, object postData, string method = "GET")
        {
            return base.HttpRequest(interfaceName, method, postData);
        }

        public override void SetHeaders()
        {
            base.SetHeaders();
            // SetHeaders runs again on every attempt, so the AT is read fresh and a refreshed
            // token is used on the re-send.
            Headers.Add("Authorization", "Bearer " + ShareData.UserInfo.AT);
            Headers.Add("x-hw-trace-id", this.TraceId);
            Headers.Add("Content-Type", "application/json;charset=UTF-8");
        }

        protected override bool CheckAT(T response)
        {
            return StatusCode != 401;
        }

        protected override bool CheckResponseForRetry(T response)
        {
            return StatusCode < 500;
        }
    }
}
