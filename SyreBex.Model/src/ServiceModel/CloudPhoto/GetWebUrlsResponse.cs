/*
 * Adds a string-to-string map of web file URLs to BaseCloudPhotoResponse, and the map stays null
 * when nothing fills it.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class GetWebUrlsResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 文件url列表
        /// </summary>
        public Dictionary<string, string> urlList;
    }
}
