/*
 * Adds a device list to the inherited result code and info.
 */
using System.Collections.Generic;

namespace SyreBex.Model.Basic
{
    public class GetDeviceInfoResponse : BaseResponse
    {
        public List<DevInfo> deviceList { get; set; }
    }
}
