using System;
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

        protected override void InsertItem(int index, T item)
        {
            RunOnCreator(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            RunOnCreator(() => base.RemoveItem(index));
        }

        protected override void SetItem(int index, T item)
        {
            RunOnCreator(() => base.SetItem(index, item));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            RunOnCreator(() => base.MoveItem(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            RunOnCreator(() => base.ClearItems());
        }

        /// <summary>
        /// True while a change sent to the creator thread runs there, so its events are raised inline.
        /// </summary>
        private bool _changingOnCreator;

        /// <summary>
        /// Runs a change on the creator thread and waits for it, so the list and its events stay in step.
        /// </summary>
        private void RunOnCreator(Action action)
        {
            if (SynchronizationContext.Current == _synchronizationContext)
            {
                action();
            }
            else
            {
                _synchronizationContext.Send(_ =>
                {
                    bool changing = _changingOnCreator;
                    _changingOnCreator = true;
                    try
                    {
                        action();
                    }
                    finally
                    {
                        _changingOnCreator = changing;
                    }
                }, null);
            }
        }

        /// <summary>
        /// 分发线程，将事件发送到主线程处理
        /// 错误：“不同线程无法访问”
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // A change sent to the creator thread, or made where the captured context is current,
            // raises the event inline. Every other thread posts it, and Post does not wait for the handlers.
            if (_changingOnCreator || SynchronizationContext.Current == _synchronizationContext)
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
            if (_changingOnCreator || SynchronizationContext.Current == _synchronizationContext)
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
