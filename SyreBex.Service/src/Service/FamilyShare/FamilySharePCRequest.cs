/*
 * Sends POST-by-default requests to the family share service with a JSON content type, the call's
 * trace id and a Bearer Authorization header holding the current user's AT. Both response checks
 * accept every response.
 */
using SyreBex.Global;

namespace SyreBex.Service.FamilyShare
{
    public class FamilySharePCRequest<T> : PCHttpRequest<T>
    {
        public FamilySharePCRequest() : base(InterfaceDescription.FamilyShareUrl)
        {
        }

        public T HttpRequest(FamilyShareType interfaceName, object postData, string method = "POST")
        {
            return base.HttpRequest(interfaceName, method, postData);
        }

        public override void SetHeaders()
        {
            base.SetHeaders();
            Headers.Add("Authorization", GetAuthorizationHeader());
            Headers.Add("x-hw-trace-id", this.TraceId);
            Headers.Add("Content-Type", "application/json");
        }
        protected override bool CheckAT(T response)
        {
            return true;
        }
        protected override bool CheckResponseForRetry(T response)
        {
            return true;
        }
        private string GetAuthorizationHeader()
        {
            // The AT goes after "Bearer " as is, with no encoding.
            return $"Bearer {ShareData.UserInfo.AT}";
        }

    }
}
