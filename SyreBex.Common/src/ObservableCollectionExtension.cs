using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace SyreBex.Common
{
    /// <summary>
    /// Provides a dynamic data collection that provides notifications when items
    /// get added, removed, or when the whole list is refreshed.
    /// 重写ObservableCollection，提供系列支持（AddRange，RemoveRange等）。
    ///  支持一次性通知（ NotifyCollectionChanged）。尽量少引起重画
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableCollectionExtension<T> : ObservableCollection<T>
    {
        /// <summary>
        /// While this is true, OnCollectionChanged drops every event. The bulk methods set it
        /// around their loops.
        /// </summary>
        private bool _suppressNotification;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableCollectionExtension{T}"/> class.
        /// </summary>
        public ObservableCollectionExtension()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableCollectionExtension{T}"/> class.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        public ObservableCollectionExtension(List<T> list)
            : base(list)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableCollectionExtension{T}"/> class.
        /// </summary>
        /// <param name="collection">
        /// The collection.
        /// </param>
        public ObservableCollectionExtension(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Occurs when an item is added, removed, changed, moved, or the entire
        /// list is refreshed.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raises the <see cref="E:System.Collections.ObjectModel.ObservableCollection`1.CollectionChanged"/> 
        /// event with the provided arguments.
        /// This is overridden to be accessible to this class, and so that it can be suppressed when needed.
        /// </summary>
        /// <param name="e">The event.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_suppressNotification)
            {
                return;
            }

            // Copied to a local so a handler unsubscribed on another thread cannot null the field
            // between the check and the call.
            NotifyCollectionChangedEventHandler collectionChanged = CollectionChanged;
            if (collectionChanged != null)
            {
                // Takes the dispatcher of the first handler whose target is a DispatcherObject.
                // Handlers with other targets are not used to choose the thread.
                var dpo = (from nh in collectionChanged.GetInvocationList().Cast<NotifyCollectionChangedEventHandler>()
                           select new { nh, dpo = nh.Target as DispatcherObject } into a
                           where a.dpo != null
                           select a.dpo.Dispatcher).FirstOrDefault();

                if (dpo != null && dpo.CheckAccess() == false)
                {
                    // Invoke is synchronous. The caller blocks while this method runs again on
                    // that dispatcher thread at DataBind priority.
                    dpo.Invoke(DispatcherPriority.DataBind, (Action)(() => OnCollectionChanged(e)));
                    return;
                }

                // Every handler is called on the current thread, including handlers whose targets
                // belong to a different dispatcher.
                foreach (NotifyCollectionChangedEventHandler handler in collectionChanged.GetInvocationList())
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// The add range.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        public void AddRange(IEnumerable<T> list)
        {
            // Count() enumerates the sequence once and foreach enumerates it again, so a lazy
            // sequence is evaluated twice.
            if (list == null || list.Count() <= 0)
                return;

            _suppressNotification = true;

            try
            {
                foreach (T item in list)
                {
                    Add(item);
                }
            }
            finally
            {
                _suppressNotification = false;
            }

            // One Reset replaces the per-item Add events, so listeners must reread the whole list.
            // Count and Item[] PropertyChanged events are not suppressed and still fire once per
            // item.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The add range.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        public void AddRange(List<T> list)
        {
            // This overload is picked for List<T> arguments. It behaves the same as the
            // IEnumerable overload.
            if (list == null || list.Count() <= 0)
                return;

            _suppressNotification = true;

            try
            {
                foreach (T item in list)
                {
                    Add(item);
                }
            }
            finally
            {
                _suppressNotification = false;
            }

            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The remove range.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        public void RemoveRange(IEnumerable<T> list)
        {
            if (list == null || list.Count() <= 0)
                return;

            _suppressNotification = true;

            try
            {
                foreach (T item in list)
                {
                    // Remove deletes only the first equal occurrence and ignores absent items. A value
                    // listed twice removes two occurrences.
                    Remove(item);
                }
            }
            finally
            {
                _suppressNotification = false;
            }
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The remove range.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        public void RemoveRange(List<T> list)
        {
            if (list == null || list.Count() <= 0)
                return;

            _suppressNotification = true;

            try
            {
                foreach (T item in list)
                {
                    Remove(item);
                }
            }
            finally
            {
                _suppressNotification = false;
            }
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
