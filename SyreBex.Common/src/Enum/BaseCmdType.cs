using System;

namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 日志类型对应的上云行为类型，TraceIdHelper 以它作为 traceId 的前缀
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class BaseCmdType : Attribute
    {
        /// <summary>
        /// 上云行为类型
        /// </summary>
        public BaseCmd BaseType { get; set; }
    }

    /// <summary>
    /// 操作事件的描述、所属模块与上云行为类型
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class OperateEventAttribute : Attribute
    {
        public OperateEventAttribute(string description)
        {
            Description = description;
        }

        /// <summary>
        /// 事件描述
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// 上云行为类型
        /// </summary>
        public BaseCmd BaseType { get; set; }

        /// <summary>
        /// 当前模块
        /// </summary>
        public string currentModule { get; set; }

        /// <summary>
        /// 跳转模块
        /// </summary>
        public string PushModule { get; set; }
    }
}
