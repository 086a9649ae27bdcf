/*
 * Holds one app entry of a backup record as a property bag: its id, status code, size, creation
 * time, APK type, the local paths and URLs of the APK and its icon, an extend string, a cursor,
 * and the files the app is made of.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SyreBex.Model.CBS
{
    public class AppIdInfo
    {
        public string appId
        {
            get;
            set;
        }
        public int status { get; set; }
        public long size
        {
            get;
            set;
        }

        public long createTime
        {
            get;
            set;
        }

        public int apkType
        {
            get;
            set;
        }

        public string apkPath
        {
            get;
            set;
        }

        public string iconPath
        {
            get;
            set;
        }

        public string apkUrl
        {
            get;
            set;
        }

        public string iconUrl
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
        /// These FileInfo entries are the CBS type from this namespace, not the CloudPhoto type of
        /// the same name, and the list stays null until something assigns it.
        /// </summary>
        public List<FileInfo> fileInfos
        {
            get;
            set;
        } 

        public int cursor
        {
            get;
            set;
        }
      
    }
}
