/*
 * Base class for bindable models. Property setters call SetProperty, which raises PropertyChanged
 * only when the value really changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SyreBex.Common.Mvvm
{
    /// <summary>
    /// 实现属性变更通知的模型基类
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 值有变化时赋值并通知，返回是否变化
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the default comparer for T, so strings compare by content and setting the same
            // value again raises no event. For example, setting Caption from "a" to "a" returns
            // false.
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// 通知属性已变更
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
