/*
 * Describes one agreement record for a customer: which agreement, for which country and language,
 * the version signed and when, the signing result, and the newest version available. The
 * System.ComponentModel attributes only give each property a display text and keep it visible in
 * property browsers.
 */
using System.ComponentModel;

namespace SyreBex.Model
{
    /*
     *  单条协议信息VO对象
     * */
    public class AgreementInfoVo
    {
        private string _agrType;

        private string _country;

        private string _language;

        private string _version;

        private long _signTime;

        private string _isAgree;

        /// <summary>
        /// latestVersion is a long while the signed version is a string, so comparing the two needs
        /// one side converted first.
        /// </summary>
        private long _latestVersion;

        /// <summary>
        /// needSign is stored as given, defaults to false and is not derived here from version and
        /// latestVersion.
        /// </summary>
        private bool _needSign;//是否需要重新签署

        [Browsable(true), Description("协议类型")]
        public string agrType
        {
            get { return _agrType; }
            set { _agrType = value; }
        }
        [Browsable(true), Description("国家码")]
        public string country
        {
            get { return _country; }
            set { _country = value; }
        }
        [Browsable(true), Description("语言码")]
        public string language
        {
            get { return _language; }
            set { _language = value; }
        }
        [Browsable(true), Description("客户签署的版本号")]
        public string version
        {
            get { return _version; }
            set { _version = value; }
        }
        [Browsable(true), Description("客户签署协议的时间")]
        public long signTime
        {
            get { return _signTime; }
            set { _signTime = value; }
        }
        /// <summary>
        /// isAgree is a string here, unlike the bool isAgree carried by SignAgreement.
        /// </summary>
        [Browsable(true), Description("签署结果")]
        public string isAgree
        {
            get { return _isAgree; }
            set { _isAgree = value; }
        }
        [Browsable(true), Description("最新协议版本号")]
        public long latestVersion
        {
            get { return _latestVersion; }
            set { _latestVersion = value; }
        }
        [Browsable(true), Description("是否需要重新签署")]
        public bool needSign
        {
            get { return _needSign; }
            set { _needSign = value; }
        }

    }
}
