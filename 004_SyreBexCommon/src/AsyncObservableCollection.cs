using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Threading;
using System.Collections;

namespace SyreBex.Common
{
    /// <summary>
    ///  异步的集合
    /// </summary>    
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// 全局变量
        /// </summary>
        private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        /// <summary>
        /// Both constructors capture SynchronizationContext.Current of the calling thread through
        /// the field initializer, so create instances on the UI thread.
        /// </summary>
        public AsyncObservableCollection()
        {
        }

        public AsyncObservableCollection(IEnumerable<T> list)
            : base(list)
        {
        }

        /// <summary>
        /// 分发线程，将事件发送到主线程处理
        /// 错误：“不同线程无法访问”
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Reference comparison: only the thread whose context was captured raises the event
            // inline. Every other thread posts it, and Post does not wait for the handlers.
            if (SynchronizationContext.Current == _synchronizationContext)
            {
                // Execute the CollectionChanged event on the current thread
                RaiseCollectionChanged(e);
            }
            else
            {
                // Post the CollectionChanged event on the creator thread
                _synchronizationContext.Post(new System.Threading.SendOrPostCallback(RaiseCollectionChanged), e);
            }
        }
        /// <summary>
        /// When posted, this runs later on the creator thread, after the change call has returned.
        /// </summary>
        private void RaiseCollectionChanged(object param)
        {
            // We are in the creator thread, call the base implementation directly
            base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);
        }

        /// <summary>
        /// 分发线程，将事件发送到主线程处理
        /// 错误：“不同线程无法访问”
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Same dispatch rule as OnCollectionChanged, so Count and Item[] notifications also
            // reach the creator thread.
            if (SynchronizationContext.Current == _synchronizationContext)
            {
                // Execute the PropertyChanged event on the current thread
                RaisePropertyChanged(e);
            }
            else
            {
                // Raises the PropertyChanged event on the creator thread
                _synchronizationContext.Post(new System.Threading.SendOrPostCallback(RaisePropertyChanged), e);
            }
        }

        private void RaisePropertyChanged(object param)
        {
            // We are in the creator thread, call the base implementation directly
            base.OnPropertyChanged((PropertyChangedEventArgs)param);
        }


    }


}
