/*
 * Plain holder for one device entry: an icon geometry, a name, a display string for the update
 * time and a separate DateTime used for ordering.
 */
using System;
using System.Windows.Media;

namespace SyreBex.Model
{
    public class DeviceModel
    {
        private Geometry icon;

        private string deviceName;

        /// <summary>
        /// UpdateTime is text and SortTime a DateTime, and nothing here derives one from the other.
        /// Whoever sets one must also set the other to keep display and order in step.
        /// </summary>
        private string updateTime;

        private DateTime sortTime;

        public Geometry Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
            }
        }

        public string DeviceName
        {
            get
            {
                return deviceName;
            }
            set
            {
                deviceName = value;
            }
        }

        public string UpdateTime
        {
            get
            {
                return updateTime;
            }
            set
            {
                updateTime = value;
            }
        }

        public DateTime SortTime
        {
            get
            {
                return sortTime;
            }
            set
            {
                sortTime = value;
            }
        }
    }
}
