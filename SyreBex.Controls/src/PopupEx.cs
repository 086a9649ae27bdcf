using System.Windows.Controls.Primitives;

namespace SyreBex.Controls
{
    /// <summary>
    /// 视频播放窗口中的音量弹出框
    /// </summary>
    public class PopupEx : Popup
    {
    }
}
