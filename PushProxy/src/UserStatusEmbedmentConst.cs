/*
 * String command codes carried in PushToClientParameter.Cmd, plus the CloudPhotoModule codes.
 * SocketStatus "00000" is the one code that PushProxyService.PushClientMsg does not forward to the
 * client handler.
 */
namespace PushProxy
{
    public class PushToClientCommand
    {
        /// <summary>
        /// 心跳同步状态
        /// </summary>
        public  const string SocketStatus = "00000";

        /// <summary>
        /// 云相册同步
        /// </summary>
        public const string CloudPhotoSyncCmd = "101";

        /// <summary>
        /// 全量云相册同步
        /// </summary>
        public const string CloudPhotoTotalSyncCmd = "103";

        /// <summary>
        /// 客户端同步请求
        /// </summary>
        public const string ClientInitCmd = "301";

        /// <summary>
        /// 订阅变化
        /// </summary>
        public const string DriveChangesSubscribeCmd = "302";

        public const string UserStatusEmbedmentCmd = "304";

        public const string ClientLogReportCmd = "305";

        /// <summary>
        /// Has the same value as ClientInitCmd, so a comparison against Cmd matches both.
        /// </summary>
        public const string CloudDriveResetCmd = "301";
    }

    public class CloudPhotoModule
    {
        public const string model_share = "0";

        public const string model_paint = "1";

        public const string model_normal = "2";
    }
}
