/*
 * Holds three public fields for one photo download: a uniqueId, an albumId and a pcFileSize value.
 * It has no methods.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model.CloudPhoto;
using System;
using System.Runtime.CompilerServices;
using System.Timers;

namespace SyreBex.Model.PortalCallPCModel
{
    /// <summary>
    /// SDK封装SDK获取到文件列表的响应，主要是保留文件获取进行中的状态
    /// </summary>
    public class PhotoDownloadInfo
    {
        public String uniqueId;

        public String albumId;

        public long pcFileSize;

    }
}
