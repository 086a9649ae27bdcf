/*
 * Describes a device that owns backups: a unique id, an int device type, a terminal type string,
 * an alias name and a display name.
 */
using System.Runtime.CompilerServices;

namespace SyreBex.Model.CBS
{
    public class BackUpDevice
    {
        /// <summary>
        /// 设备唯一id
        /// </summary>
        public string deviceId
        {
            get;
            set;
        }

        /// <summary>
        /// 设备类型
        /// </summary>
        public int deviceType
        {
            get;
            set;
        }

        /// <summary>
        /// 终端类型
        /// </summary>
        public string terminalType
        {
            get;
            set;
        }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string aliasName
        {
            get;
            set;
        }

        /// <summary>
        /// 显示的设备名称
        /// </summary>
        public string devDisplayName
        {
            // Alias and display name are separate strings, and nothing here derives one from the
            // other.
            get;
            set;
        }
    }
}
