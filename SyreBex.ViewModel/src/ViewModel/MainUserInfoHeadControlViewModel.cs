namespace SyreBex.ViewModel
{
    /// <summary>
    /// 用户头像栏（SetUpWindowViewModel 只声明了这一类型的静态字段）
    /// </summary>
    public class MainUserInfoHeadControlViewModel
    {
    }
}
