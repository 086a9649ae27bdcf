/*
 * Sends cloud photo requests as JSON POSTs to the cloud photo base address, adding authorization,
 * trace ID and JSON content-type headers to the base defaults. It plugs into PCHttpRequest's retry
 * loop through two checks. The token counts as rejected on HTTP 401 or a body code of "401", and a
 * retry is wanted on any 5xx status or a body code of "503". The body code is read by reflection,
 * so the checks work for any T with a public code field or property.
 */
using SyreBex.Model.ServiceModel;

namespace SyreBex.Service.UpDownLoad.CloudPhoto
{
    /// <summary>
    /// 云相册请求：POST JSON（含cmd）到云相册地址
    /// </summary>
    public class CloudPhotoPCRequest<T> : PCHttpRequest<T>
    {
        /// <summary>
        /// 凭证失效
        /// </summary>
        private const string CodeATInvalid = "401";

        /// <summary>
        /// 服务繁忙
        /// </summary>
        private const string CodeServiceBusy = "503";

        /// <summary>
        /// CloudPhotoUrl starts empty in InterfaceDescription and is copied here at construction,
        /// so a request built before it is set keeps an empty base address.
        /// </summary>
        public CloudPhotoPCRequest() : base(InterfaceDescription.CloudPhotoUrl)
        {
        }

        /// <summary>
        /// 云相册请求
        /// </summary>
        /// <param name="interfaceName">接口类型</param>
        /// <param name="postData">请求体（含cmd）</param>
        /// <param name="errorModel">错误信息</param>
        /// <returns></returns>
        public T HttpRequest(CloudPhotoInterfaceType interfaceName, object postData, ErrorModel errorModel = null)
        {
            // A non-null errorModel replaces the one already set; passing none keeps any model
            // assigned earlier through the property.
            if (errorModel != null)
            {
                ErrorModel = errorModel;
            }
            return base.HttpRequest(interfaceName, "POST", postData);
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
            // ToString makes numeric and string codes compare alike, so both 401 and "401" count
            // as a rejected token.
            return StatusCode != 401 && !CodeATInvalid.Equals(GetMemberValue(response, "code")?.ToString());
        }

        protected override bool CheckResponseForRetry(T response)
        {
            return StatusCode < 500 && !CodeServiceBusy.Equals(GetMemberValue(response, "code")?.ToString());
        }
    }
}
