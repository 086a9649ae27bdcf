/*
 * Request body whose only field is the fixed cmd string for the disabled-status query.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class AlbumStatus
    {
        /// <summary>
        /// 请求类型
        /// </summary>
        public string cmd = "cloudphoto.status.querydisabledstatus";
    }
}
