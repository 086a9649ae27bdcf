/*
 * Sends requests to the business service URL through the shared PCHttpRequest machinery, with the
 * call named by a BusinessType value. It also reads BaseBusinessResponse result codes for the base
 * class: code 3 fails the token check, and any code other than 0 or 2 makes the retry check return
 * false. SetHeaders adds an Authorization value and an empty trace-id header on top of the base
 * headers.
 */
using System;
using System.Linq;
using SyreBex.Model;
using SyreBex.Model.Business;
using System.Web.Script.Serialization;
using SyreBex.Utils.Helpers;
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    public class BusinessPCRequest<T> : PCHttpRequest<T>
    {
        public BusinessPCRequest()
            : base(InterfaceDescription.BusinessUrl)
        {
        }

        /// <summary>
        /// 由于和浏览器HttpsRequest的方法相同，接口名称使用枚举BusinessType类定义
        /// </summary>
        /// <param name="interfaceName"></param>
        /// <param name="postData"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public T HttpRequest( BusinessType interfaceName, object postData, string method = "POST")
        {
            // Boxes the enum to object to match the base HttpRequest signature, and reorders
            // method and postData into the base's parameter order.
            T ret = base.HttpRequest((object)interfaceName, method, postData, null, false);
            return ret;
        }

        protected override bool CheckAT(T response)
        {
            BaseBusinessResponse result = response as BaseBusinessResponse;
            // A response that is not a BaseBusinessResponse casts to null and passes, so only
            // resultCode 3 returns false.
            if (result != null && result.resultCode == 3) //3->token失效
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        protected override bool CheckResponseForRetry(T response)
        {
            BaseBusinessResponse result = response as BaseBusinessResponse;
            // For example, resultCode 0 or 2 returns true and resultCode 1 returns false. A
            // response that is not a BaseBusinessResponse returns true.
            int[] specialRetCode = new int[] { 0, 2 };//0->成功; 2->用户未订购
            if (result != null && !specialRetCode.Contains(result.resultCode))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置签名，然后设置请求头部和URL
        /// </summary>
        public override void SetHeaders()
        {
            // The base headers are set first, and then these two are appended.
            base.SetHeaders();
            this.Headers.Add("Authorization", HttpsHeader.GetAuthorizationHeader("YOUR_APP_ID"));
            this.Headers.Add("x-hw-trace-id", string.Empty);
        }
    }
}
