/*
 * Parameter objects for agreement calls. QueryAgreement names an agreement type and country to
 * look up, and SignAgreement adds the language and whether the user agreed. Both are plain
 * property holders with descriptive attributes for property browsers.
 */
using System.ComponentModel;

namespace SyreBex.Model
{
    /*
     *  单个协议信息查询接口请求参数
     * */
    public class QueryAgreement
    {
        /// <summary>
        /// agrType is a nullable short, so an unset type stays null instead of becoming 0.
        /// </summary>
        private short? _agrType;

        private string _country;

        /// <summary>
        /// 协议类型
        /// </summary>
        [Browsable(true), Description("协议类型")]
        public short? agrType
        {
            get { return _agrType; }
            set { _agrType = value; }
        }

        /// <summary>
        /// 国家代码
        /// </summary>
        [Browsable(true), Description("国家码")]
        public string country
        {
            get { return _country; }
            set { _country = value; }
        }
    }

    /// <summary>
    /// 单个协议签署接口请求参数
    /// </summary>
    public class SignAgreement
    {
        private short? _agrType;

        /// <summary>
        /// Country and language are free strings, and no format is checked here.
        /// </summary>
        private string _country;

        private string _language;

        /// <summary>
        /// isAgree is a plain bool that defaults to false, so a SignAgreement left unset reports
        /// that the user did not agree.
        /// </summary>
        private bool _isAgree;

        /// <summary>
        /// 协议类型
        /// </summary>
        [Browsable(true), Description("协议类型")]
        public short? agrType
        {
            get { return _agrType; }
            set { _agrType = value; }
        }
        /// <summary>
        /// 国家代码
        /// </summary>
        [Browsable(true), Description("国家码")]
        public string country
        {
            get { return _country; }
            set { _country = value; }
        }
        /// <summary>
        /// 语言代码
        /// </summary>
        [Browsable(true), Description("语言码")]
        public string language
        {
            get { return _language; }
            set { _language = value; }
        }

        /// <summary>
        /// 签署结果
        /// </summary>
        [Browsable(true), Description("用户签署结果")]
        public bool isAgree
        {
            get { return _isAgree; }
            set { _isAgree = value; }
        }
    }

}
