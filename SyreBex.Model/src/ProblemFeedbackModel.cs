/*
 * Bindable result of a feedback upload, holding an integer status and a string record id; neither
 * property notifies on change.
 */
using SyreBex.Common.Mvvm;
using System;

namespace SyreBex.Model
{
    public  class ProblemFeedbackModel:BindableBase
    {
        /// <summary>
        /// 返回的状态
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// 上传完成后，返回的工单记录编号
        /// </summary>
        public String id { get; set; }
    }
}
