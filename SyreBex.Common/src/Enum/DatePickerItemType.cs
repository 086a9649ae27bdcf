namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 日期选择项覆盖的影像类型
    /// </summary>
    public enum DatePickerItemType
    {
    }
}
