using System;

namespace SyreBex.Model
{
    /// <summary>
    /// 登录用户信息（ShareData.UserInfo）
    /// </summary>
    public class UserInfoModel
    {
        /// <summary>
        /// 访问令牌
        /// </summary>
        public string AT { get; set; }

        /// <summary>
        /// 刷新令牌
        /// </summary>
        public string RT { get; set; }

        public string UserId { get; set; }

        public string UserName { get; set; }

        public string CountryCode { get; set; }

        /// <summary>
        /// 头像地址
        /// </summary>
        public Uri HeadImg { get; set; }

        /// <summary>
        /// 裁剪后的头像背景图。Typed object, not ImageSource, so the model also loads where WPF is
        /// absent (the services use it under Mono).
        /// </summary>
        public object BackgroundImage { get; set; }

        public bool IsAutoLogin { get; set; }

        /// <summary>
        /// 需要做数据迁移
        /// </summary>
        public bool DoPreDataMigrating { get; set; }

        /// <summary>
        /// 数据迁移进行中
        /// </summary>
        public bool HasDoDataMigrating { get; set; }

        /// <summary>
        /// 同步盘用户密钥
        /// </summary>
        public byte[] G_SyncUserKey { get; set; }

        public byte[] G_SyncUserKey_Sefek { get; set; }

        public string G_HMAC_MK1_KEY { get; set; }

        /// <summary>
        /// 用户密钥列表
        /// </summary>
        public UserKeysInfoModel UserKeysInfo { get; set; }
    }
}
