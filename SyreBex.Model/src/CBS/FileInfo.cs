/*
 * One file of a backed-up app: its hash, its name, its MkFile details, an int flag that marks it
 * as APK or icon, and an expand string.
 */
using System.Runtime.CompilerServices;

namespace SyreBex.Model.CBS
{
    public class FileInfo
    {
        public string hash
        {
            get;
            set;
        }
        public string fileName
        {
            get;
            set;
        }
        public MkFile mkFile
        {
            get;
            set;
        }
        public int isApkOrIcon { get; set; }
        public string expand { get; set; }
    }
}
