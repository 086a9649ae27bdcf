using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 相册列表上方的目录导航区
    /// </summary>
    public class DirectoryNavControl : ContentControl
    {
    }
}
