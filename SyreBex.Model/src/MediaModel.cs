using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    /// <summary>
    /// 媒体
    /// </summary>
    public class MediaModel : BindableBase
    {
        //filename已编码
        public string filename { get; set; }

        //fileurl已编码
        public string fileurl { get; set; }

        //serverPath已编码
        public string serverPath { get; set; }
    }
}
