/*
 * One device backup: the device, int status and type codes, a size, start and end times as longs,
 * an extend string, and the apps it covers.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SyreBex.Model.CBS
{
    public class BackupRecord
    {
        public BackUpDevice device
        {
            get;
            set;
        }
        public int status { get; set; }
        public int type { get; set; }
        public long size
        {
            get;
            set;
        }
        public string backupId
        {
            get;
            set;
        }
        public long startTime
        {
            get;
            set;
        }

        public long endTime
        {
            get;
            set;
        }

        public string extend
        {
            get;
            set;
        }

        /// <summary>
        /// This list is null until it is set, and each entry carries its own list of files.
        /// </summary>
        public List<AppIdInfo> appIdInfos
        {
            get;
            set;
        }
    }
}
