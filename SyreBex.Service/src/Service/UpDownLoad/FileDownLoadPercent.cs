/*
 * Pairs a file id with its download progress value.
 */
using SyreBex.Model.ServiceModel;

namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 文件下载百分比
    /// </summary>
    public class FileDownLoadPercent
    {
        public string FileId;

        public double PercentValue;
    }
}
