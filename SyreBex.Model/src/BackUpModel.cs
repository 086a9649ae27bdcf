namespace SyreBex.Model
{
    /// <summary>
    /// Plain auto-properties; Size is display text, not a number to compute with.
    /// </summary>
    public class BackUpModel
    {
        /// <summary>
        /// 备份名称
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// 空间大小
        /// </summary>
        public string Size { get; set; }

        /// <summary>
        /// 备份通过deviceid去匹配,第一个匹配名称,第二个匹配图标
        /// </summary>
        public string DeviceId { get; set; }
    }
}
