/*
 * Holds a single channel-stop request, tagged with its request path and its upload-log action
 * type.
 */
using SyreBex.Common.Enum;
namespace SyreBex.Service
{
    public enum SyncDriveType
    {
        /// <summary>
        /// 停止订阅
        /// </summary>
        [BaseUplogType(UpLogType=UpLogType.ACTION_STOP_SUBSCRIBE)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/channels/stop")]
        ChannelStop=0
    }
}
