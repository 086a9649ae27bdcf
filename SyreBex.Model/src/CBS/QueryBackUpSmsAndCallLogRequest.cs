/*
 * Built from a type string. The constructor sets the command number to 9 and the info text, and
 * leaves the device list null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SyreBex.Model.CBS
{
    public class QueryBackUpSmsAndCallLogRequest
    {
        public int cmd;

        /// <summary>
        /// Null after construction, so assign a list before adding devices.
        /// </summary>
        public List<BackUpDevice> deviceList;

        public string info = "";

        public string type = "";

        public QueryBackUpSmsAndCallLogRequest(string type)
        {
            this.type = type;

            cmd = 9;

            info = "CountByDeviceReq";

        }

    }
}
