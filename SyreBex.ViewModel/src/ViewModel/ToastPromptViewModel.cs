using SyreBex.Common.Mvvm;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 开启同步盘后的短暂提示（ToastPrompt）：显示与定时关闭都由窗口处理
    /// </summary>
    public class ToastPromptViewModel : BindableBase
    {
    }
}
