/*
 * Details of one stored file: name, sig, size, URL and ts, all as strings, plus a string-to-string
 * map of extra parameters and a needRun flag.
 */
using System.Collections.Generic;

namespace SyreBex.Model.CBS
{
    public class MkFile
    {
        public string name
        {
            get;
            set;
        }
        public string sig
        {
            get;
            set;
        }
        /// <summary>
        /// Size is a string rather than a number, so callers must parse it before doing any
        /// arithmetic on it.
        /// </summary>
        public string size
        {
            get;
            set;
        }
        public string url
        {
            get;
            set;
        }
        public string ts
        {
            get;
            set;
        }
        public Dictionary<string, string> extParams
        {
            get;
            set;
        }
        public bool needRun
        {
            get;
            set;
        }
    }
}
