using System;

namespace SyreBex.Controls
{
    /// <summary>
    /// 按类名创建 RalvaNia.ViewModel（013，命名空间 SyreBex.ViewModel）中的视图模型。
    /// 本程序集位于 013 之下、不引用它，窗体与其视图模型只按名称相连，成员经 dynamic 访问
    /// </summary>
    internal static class ViewModelFactory
    {
        private const string ViewModelNamespace = "SyreBex.ViewModel.";

        private const string ViewModelAssembly = ", RalvaNia.ViewModel";

        /// <summary>
        /// 创建视图模型，args 为构造参数
        /// </summary>
        /// <param name="name">类名，如 "MessageBoxWindowViewModel"</param>
        /// <param name="args">构造参数</param>
        public static dynamic Create(string name, params object[] args)
        {
            Type type = Type.GetType(ViewModelNamespace + name + ViewModelAssembly, true);
            return Activator.CreateInstance(type, args);
        }
    }
}
