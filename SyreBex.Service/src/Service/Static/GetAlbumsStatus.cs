/*
 * GetStatus runs QueryStatus on the thread pool, so the ShareData setters and any
 * ShowAlbumDeleteInfo handler then run on a pool thread. QueryStatus catches its own exceptions,
 * so the returned task does not fault from them.
 */
using SyreBex.Global;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Utils.Helpers;
using System;
using System.Threading.Tasks;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 图库状态（cloudphoto.status.querydisabledstatus）：状态写入ShareData.AlbumsStatus，剩余天数写入
    /// ShareData.AlbumRemainDay；图库已停用且没有剩余天数时通知ShowAlbumDeleteInfo
    /// </summary>
    public static class GetAlbumsStatus
    {
        /// <summary>
        /// 图库数据已删除的提示（参数：是否为登录时的查询）
        /// </summary>
        public static Action<bool> ShowAlbumDeleteInfo;

        /// <summary>
        /// 在后台查询图库状态
        /// </summary>
        /// <param name="isLogin">是否为登录时的查询</param>
        public static Task GetStatus(bool isLogin)
        {
            return Task.Run(() => QueryStatus(isLogin));
        }

        /// <summary>
        /// 查询图库状态
        /// </summary>
        /// <returns>应答；失败时为null</returns>
        public static AlbumStatusInfo QueryStatus(bool isLogin)
        {
            try
            {
                AlbumStatusInfo info = PCInterfaceFactory.Instance.HttpRequest<AlbumStatusInfo>(CloudPhotoInterfaceType.AlbumStatus, new AlbumStatus());
                // Only code 0 counts as success. On any other code, or with no answer, ShareData
                // keeps its earlier values and null is returned.
                if (info == null || info.code != 0)
                {
                    LogHelper.WriteTraceLog("[GetAlbumsStatus]query failed:" + (info == null ? "no answer" : info.info));
                    return null;
                }
                // AlbumsStatus is set before AlbumRemainDay, whose setter raises AlbumStatusChange.
                ShareData.AlbumsStatus = info.status;
                ShareData.AlbumRemainDay = info.remain;
                // For example, status 1 with remain 0 raises the event, while remain 3 or status 0
                // does not; nothing is raised when no handler is attached.
                if (info.status != 0 && info.remain <= 0)
                {
                    ShowAlbumDeleteInfo?.Invoke(isLogin);
                }
                return info;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[GetAlbumsStatus]" + ex.Message);
                return null;
            }
        }
    }
}
