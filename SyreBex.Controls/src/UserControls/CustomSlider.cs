using System.Windows.Controls;

namespace SyreBex.UserControls
{
    /// <summary>
    /// 进度滑块：点击轨道即跳到该处（模板部件 PART_Track 为默认 Slider 模板中的 Track）
    /// </summary>
    public class CustomSlider : Slider
    {
        public CustomSlider()
        {
            IsMoveToPointEnabled = true;
        }
    }
}
