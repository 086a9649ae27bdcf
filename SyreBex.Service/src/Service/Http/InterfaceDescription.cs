using SyreBex.Utils;

namespace SyreBex.Service
{
    /// <summary>
    /// 服务地址：GRS（路由服务）地址取自ServerConfig文件，其余地址由GRSInterface按路由结果填写
    /// </summary>
    public static class InterfaceDescription
    {
        #region GRS

        /// <summary>
        /// GRS主地址（ServerConfig键GRS）
        /// </summary>
        public static string GRSUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.GRS);

        /// <summary>
        /// GRS备用地址（ServerConfig键GRSBak）
        /// </summary>
        public static string GRSBakUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.GRSBak);

        /// <summary>
        /// GRS第二备用地址（ServerConfig键GRSBak1）
        /// </summary>
        public static string GRSBakUrl1 = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.GRSBak1);

        #endregion

        #region 由GRS填写的服务地址

        /// <summary>
        /// CAS（cas）
        /// </summary>
        public static string CASBaseUrl = string.Empty;

        /// <summary>
        /// 帐号服务（upas）
        /// </summary>
        public static string ASBaseUrl = string.Empty;

        /// <summary>
        /// 门户（portal）
        /// </summary>
        public static string PortalUrl = string.Empty;

        /// <summary>
        /// 基础服务（basic）
        /// </summary>
        public static string BasicUrl = string.Empty;

        /// <summary>
        /// NSP文件服务（vfs）
        /// </summary>
        public static string NspUrl = string.Empty;

        /// <summary>
        /// 云相册（cloudphoto）
        /// </summary>
        public static string CloudPhotoUrl = string.Empty;

        /// <summary>
        /// 业务（business）
        /// </summary>
        public static string BusinessUrl = string.Empty;

        /// <summary>
        /// 协议（terms）
        /// </summary>
        public static string AgreementUrl = string.Empty;

        /// <summary>
        /// 网关（gw）
        /// </summary>
        public static string GWUrl = string.Empty;

        /// <summary>
        /// 用户信息（user）
        /// </summary>
        public static string GOpenUserUrl = string.Empty;

        /// <summary>
        /// 联系我们（contact）
        /// </summary>
        public static string ContactUrl = string.Empty;

        /// <summary>
        /// 俱乐部（club）
        /// </summary>
        public static string GalvorioClubUrl = string.Empty;

        /// <summary>
        /// 消费者（consumer）
        /// </summary>
        public static string ConsumerUrl = string.Empty;

        /// <summary>
        /// 云备份，只含协议和主机（cbs）
        /// </summary>
        public static string CBSUrl = string.Empty;

        /// <summary>
        /// 联系人等统计（pim）
        /// </summary>
        public static string PIMDSUrl = string.Empty;

        /// <summary>
        /// 操作日志服务器查询（operqrtserverid）
        /// </summary>
        public static string OperqrtServerIdUrl = string.Empty;

        /// <summary>
        /// 空间查询（openapigw）
        /// </summary>
        public static string FamilyShareUrl = string.Empty;

        /// <summary>
        /// 问题反馈附件（feedbackannex）
        /// </summary>
        public static string FeedBackAnnexUrl = string.Empty;

        /// <summary>
        /// 问题反馈记录（feedbackwithannex）
        /// </summary>
        public static string FeedBackWithAnnexUrl = string.Empty;

        /// <summary>
        /// 问题反馈日志（feedbacklog）
        /// </summary>
        public static string FeedBackLogUrl = string.Empty;

        /// <summary>
        /// 测试操作日志地址（testhmshioperqrturl）
        /// </summary>
        public static string TestHmshioperqrtUrl = string.Empty;

        /// <summary>
        /// OM配置（configbasic）
        /// </summary>
        public static string ConfigBasicUrl = string.Empty;

        /// <summary>
        /// 消费者业务（consumerbusiness）
        /// </summary>
        public static string ConsumerBusinessUrl = string.Empty;

        /// <summary>
        /// 同步盘（syncserverurl）
        /// </summary>
        public static string SyncServerUrl = string.Empty;

        #endregion

        #region 问题反馈日志接口路径

        /// <summary>
        /// 获取上传域名
        /// </summary>
        public const string FeedBackLogGetServerDomain = "/v1/getServerDomain";

        /// <summary>
        /// 获取上传信息
        /// </summary>
        public const string FeedBackLogGetUploadInfo = "/v1/getUploadInfo";

        /// <summary>
        /// 通知上传成功
        /// </summary>
        public const string FeedBackLogUploadSuccessInfo = "/v1/notifyUploadSucc";

        #endregion
    }
}
