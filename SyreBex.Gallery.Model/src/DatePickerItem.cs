/*
 * Describes one date in a date picker: the image type it covers, the day as a packed integer, and
 * how many images it holds, each stored through the base class's SetProperty.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;

namespace SyreBex.Gallery.Model
{
    public class DatePickerItem : BindableBase
    {
        private DatePickerItemType itemType;

        /// <summary>
        /// 覆盖的影像类型
        /// </summary>
        public DatePickerItemType ItemType {
            get { return itemType; }
            set { SetProperty(ref itemType, value); }
        }

        /// <summary>
        /// Because the day is packed as yyyyMMdd in an int, later days compare greater, for example
        /// 20170801 &lt; 20170802.
        /// </summary>
        private int date;

        /// <summary>
        /// 格式1 : yyyyMMdd,如 "20170801"
        /// </summary>
        public int Date {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        private int imageCount;

        /// <summary>
        /// 包含影像的数量
        /// </summary>
        public int ImageCount {
            get { return imageCount; }
            set { SetProperty(ref imageCount, value); }
        }
    }
}
