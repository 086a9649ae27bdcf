/*
 * Notice trigger kinds, valued in order: Time is 0, Trigger is 1 and Trigger_1 is 2.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 公告触发类型
    /// </summary>
    public enum NoticeTriggerType
    {
        Time,
        Trigger,
        Trigger_1
    }
}
