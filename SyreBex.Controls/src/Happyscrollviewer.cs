using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 相册列表的滚动区域
    /// </summary>
    public class Happyscrollviewer : ScrollViewer
    {
    }
}
