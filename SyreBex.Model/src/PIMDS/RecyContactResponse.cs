/*
 * A page of recycled contacts: a Result with a string code and description, an int total, and the
 * list of ContactBean records.
 */
using System.Collections.Generic;
namespace SyreBex.Model.PIMDS
{
    public class RecyContactResponse
    {
        /// <summary>
        /// 结果
        /// </summary>
        public Result result
        {
            get;
            set;
        }
        /// <summary>
        /// 退回的总数量
        /// </summary>
        public int totalNum
        {
            get;
            set;
        }
        /// <summary>
        /// 联系人列表
        /// </summary>
        public List<ContactBean> contactList
        {
            get;
            set;
        }
    }
    /// <summary>
    /// This Result belongs to PIMDS, and ServiceModel.Others has a different Result with code and
    /// desc, so the using directives decide which one a file gets.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// 返回结果码
        /// </summary>
        public string resultCode
        {
            get;
            set;
        }
        /// <summary>
        /// 返回问题描述
        /// </summary>
        public string resultDesc
        {
            get;
            set;
        }
    }
}
