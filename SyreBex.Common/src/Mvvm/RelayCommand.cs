/*
 * Commands that bind a view action to a delegate and can always execute. CanExecuteChanged ignores
 * subscribers because the answer never changes.
 */
using System;
using System.Windows.Input;

namespace SyreBex.Common.Mvvm
{
    /// <summary>
    /// 无参数命令，总是可执行
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            // Rejects a null delegate at construction, so Execute never has to check for one.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }

    /// <summary>
    /// 带参数命令，参数转换为 T 后执行
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// A null parameter becomes default(T), such as 0 for int. Any other value is cast, which
        /// throws InvalidCastException when the value is not a T.
        /// </summary>
        public void Execute(object parameter) => _execute(parameter == null ? default(T) : (T)parameter);
    }
}
