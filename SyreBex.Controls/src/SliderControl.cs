using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 相册的竖向滑块
    /// </summary>
    public class SliderControl : Slider
    {
    }
}
