using SyreBex.Common.Mvvm;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 磁盘空间不足提示（SpaceNotEnoughWindow）：文字由打开窗口的一方写入，窗口的按钮只关闭窗口
    /// </summary>
    public class SpaceNotEnoughViewModel : BindableBase
    {
    }
}
