/*
 * Response shape carrying an int result code, an info string, and the list of BackupRecord
 * entries, each with its device and apps.
 */
using System.Collections.Generic;
using SyreBex.Model.CBS;

namespace SyreBex.Model.CBS
{
    public class QueryAllBackUpResponse
    {
        public int result
        {
            get;
            set;
        }

        public string info
        {
            get;
            set;
        }

        public List<BackupRecord> backupRecords
        {
            get;
            set;
        }
    }
}
