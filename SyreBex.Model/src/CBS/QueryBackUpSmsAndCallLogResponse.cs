/*
 * A result code and info plus lists of count records and devices. It repeats BaseResponse's two
 * members without inheriting from it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SyreBex.Model.CBS
{
    public class QueryBackUpSmsAndCallLogResponse
    {
        public int result { get; set; }
        public string info { get; set; }

        public List<BackUpSmsAndCallLogRecord> countRet { get; set; }
        public List<BackUpDevice> deviceList { get; set; }
    }
}
