/*
 * Asks the cloud photo service for its version and reports the outcome through the UpdataSuccess
 * event. When offline and not forced, the request is skipped, and exceptions are logged, so
 * GetVersion returns null rather than throwing. The event fires after every call, skipped or not,
 * and carries Success only for a reply whose code is 0.
 */
using SyreBex.Global.Enums;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using System;

namespace SyreBex.Service.Sync
{
    /// <summary>
    /// 云相册版本查询（cloudphoto.version.query），结果通过UpdataSuccess通知
    /// </summary>
    public static class LockOperation
    {
        /// <summary>
        /// 每次版本查询后触发：Success（code为0）或Fail
        /// </summary>
        public static event Action<BriefingResult> UpdataSuccess;

        /// <summary>
        /// 查询云端版本
        /// </summary>
        /// <param name="force">离线时是否仍然查询（否则离线时直接返回null）</param>
        /// <returns>版本应答；没有应答或离线时为null</returns>
        public static QueryVersionResponse GetVersion(bool force = false)
        {
            QueryVersionResponse response = null;
            try
            {
                // force bypasses the offline flag kept by DataTimingCheck.
                if (force || !DataTimingCheck.IsOffLine)
                {
                    response = PCInterfaceFactory.Instance.HttpRequest<QueryVersionResponse>(CloudPhotoInterfaceType.QueryVersion, new QueryVersion());
                }
                else
                {
                    LogHelper.WriteSyncLog("GetVersion skipped: offline");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[LockOperation]GetVersion:" + ex.Message);
            }
            // Handlers run synchronously on the calling thread before the response is returned. A
            // skipped or failed query raises Fail, not nothing.
            UpdataSuccess?.Invoke(response != null && response.code == 0 ? BriefingResult.Success : BriefingResult.Fail);
            return response;
        }
    }
}
