namespace SyreBex.Model.ServiceModel.Portal
{
    /// <summary>
    /// Token response; the oauth fields are filled only when the service call fails.
    /// </summary>
    public class GetATByAuthCodeResponse:BaseResult
    {
        #region 属性
        /// <summary>
        /// 访问token值，请妥善保存以服务端调用
        /// </summary>
        public string accessToken { get; set; }
        
        /// <summary>
        /// accessToken过期时间，秒级时间戳
        /// </summary>
        public int expires { get; set; }
        
        /// <summary>
        /// 角色访问服务失败时，鉴权服务返回的HTTP状态码
        /// </summary>
        public int oauthHttpStatusCode { get; set; }
        
        /// <summary>
        /// 角色访问服务失败时，鉴权服务返回的出错码
        /// </summary>
        public int oauthSubErrorCode { get; set; }
        
        /// <summary>
        /// 刷新token值
        /// </summary>
        public string refreshToken { get; set; }
        #endregion
    }
}
