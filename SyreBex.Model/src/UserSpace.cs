namespace SyreBex.Model
{
    /// <summary>
    /// 用户空间信息
    /// </summary>
    public class UserSpace
    {
        /// <summary>
        /// 空间总量
        /// </summary>
        public double allStorage { get; set; }

        /// <summary>
        /// Sizes are doubles, so very large byte counts can lose precision.
        /// </summary>
        public double app { get; set; }

        public double backup { get; set; }

        public string code { get; set; }

        public double collection { get; set; }
        /// <summary>
        /// 相册大小
        /// </summary>
        public double gallery { get; set; }

        public string info { get; set; }

        /// <summary>
        /// 已使用空间
        /// </summary>
        public double usedSpace { get; set; }
    }
}
