/*
 * Plain holder for one feature item: a type string, a description string and a capacity as a long,
 * with no change notification.
 */
namespace SyreBex.Model
{
    /// <summary>
    /// 功能项
    /// </summary>
    public class SpaceItemInfo
    {
        private string itemType;

        private string itemDesc;

        /// <summary>
        /// This class does not fix the unit of Capacity. It stores whatever number the caller
        /// supplies and defaults to 0.
        /// </summary>
        private long capacity;

        /// <summary>
        /// 类型
        /// </summary>
        public string ItemType
        {
            get
            {
                return itemType;
            }

            set
            {
                itemType = value;
            }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string ItemDesc
        {
            get
            {
                return itemDesc;
            }

            set
            {
                itemDesc = value;
            }
        }

        /// <summary>
        /// 容量
        /// </summary>
        public long Capacity
        {
            get
            {
                return capacity;
            }

            set
            {
                capacity = value;
            }
        }
    }
}
