using System;

namespace SyreBex.Model
{
    /// <summary>
    /// SqlData属性标识
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SqlDataAttribute : Attribute
    {
        /// <summary>
        /// 自动保存到配置文件
        /// </summary>
        public bool IsSave { get; set; }

        /// <summary>
        /// 是否更新
        /// </summary>
        public bool IsUpdate { get; set; }

        /// <summary>
        /// 是否被删除
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// 重命名之前的名称
        /// </summary>
        public string OldPropertyName { get; set; }
    }
}
