/*
 * One contact record: a guid, the contact data and its key as encrypted strings, a hash of that
 * data, and an etag. Nothing here encrypts, decrypts or hashes, so these strings pass through
 * exactly as they are set.
 */
namespace SyreBex.Model.PIMDS
{
    public class ContactBean
    {
        /// <summary>
        /// 记录唯一标识
        /// </summary>
        public string guid
        {
            get;
            set;
        }
        /// <summary>
        /// 加密的联系人数据
        /// </summary>
        public string data
        {
            get;
            set;
        }
        /// <summary>
        /// 加密数据的密钥，用户自身密钥加密后，把加密后的密钥字符串写这里
        /// </summary>
        public string dek
        {
            get;
            set;
        }
        /// <summary>
        /// 是加密数据（data）的SHA1摘要， 用来校验更改
        /// </summary>
        public string hash
        {
            get;
            set;
        }
        public string etag
        {
            get;
            set;
        }
    }
}
