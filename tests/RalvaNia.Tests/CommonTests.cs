using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SyreBex.Common;
using SyreBex.Common.Mvvm;
using SyreBex.Common.Virtualization;
using SyreBex.Common.Virtualization.Pageing;
using SyreBex.Common.VirtualizingCollection.Interfaces;
using Xunit;

// The jobs share the per-user settings, database and push singletons: test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalvaNia.Tests
{
    /// <summary>
    /// The MVVM kit and collections of part 004 (SyreBex.Common).
    /// </summary>
    public class CommonTests
    {
        [Fact]
        public void Messenger_DeliversByKeyAndArgumentType()
        {
            var got = new List<string>();
            var key = Guid.NewGuid().ToString();
            Messenger.Instance().Register(key, () => got.Add("none"));
            Messenger.Instance().Register<int>(key, i => got.Add("int" + i));
            Messenger.Instance().Register<string>(key, s => got.Add("str" + (s ?? "null")));
            Messenger.Instance().Register(key + "x", () => got.Add("other"));

            Messenger.Instance().Notify(key);
            Messenger.Instance().Notify(key, 5);
            Messenger.Instance().Notify(key, "a");
            Messenger.Instance().Notify(key, null);

            Assert.Equal(new[] { "none", "int5", "stra", "strnull" }, got);
        }

        [Fact]
        public void Commands_AndInteractionRequest_ReachTheirHandlers()
        {
            int seen = 0;
            new RelayCommand<int>(i => seen = i).Execute(7);
            Assert.Equal(7, seen);
            new RelayCommand(() => seen = 1).Execute(null);
            Assert.Equal(1, seen);

            var request = new InteractionRequest<Notification>();
            InteractionRequestedEventArgs raised = null;
            request.Raised += (s, e) => { raised = e; e.Callback(); };
            Notification back = null;
            request.Raise(new Notification { Method = "Close", Parameter = 3 }, n => back = n);
            Assert.Equal("Close", raised.Context.Method);
            Assert.Same(raised.Context, back);
        }

        private class ListProvider : IPagedSourceProvider<int>
        {
            public readonly List<int> Source = Enumerable.Range(0, 250).ToList();
            public readonly List<int> Offsets = new List<int>();
            public int Count => Source.Count;
            public bool IsSynchronized => false;
            public object SyncRoot => this;
            public bool Contains(int item) => Source.Contains(item);
            public int IndexOf(int item) => Source.IndexOf(item);
            public void OnReset(int count) { }
            public PagedSourceItemsPacket<int> GetItemsAt(int pageoffset, int count, bool usePlaceholder)
            {
                Offsets.Add(pageoffset);
                return new PagedSourceItemsPacket<int> { Items = Source.Skip(pageoffset).Take(count).ToList(), LoadedAt = DateTime.Now };
            }
        }

        [Fact]
        public void VirtualizingCollection_LoadsPagesFromTheProvider()
        {
            var provider = new ListProvider();
            var list = new VirtualizingObservableCollection<int>(provider, null, null, 100, 2);
            var events = new List<NotifyCollectionChangedEventArgs>();
            list.CollectionChanged += (s, e) => events.Add(e);

            Assert.Equal(250, list.Count);
            Assert.Equal(5, list[5]);
            Assert.Equal(150, list[150]);
            Assert.Equal(6, list[6]);
            Assert.Equal(new[] { 0, 100 }, provider.Offsets);
            Assert.Equal(249, list[249]);
            Assert.Equal(150, list[150]); // page 100 was the least recently used of two and was dropped
            Assert.Equal(new[] { 0, 100, 200, 100 }, provider.Offsets);

            provider.Source.Add(999);
            list.Add(999);
            Assert.Equal(251, list.Count);
            Assert.Equal(999, list[250]);
            Assert.Equal(NotifyCollectionChangedAction.Add, events.Last().Action);

            Assert.True(list.Remove(10));
            provider.Source.Remove(10);
            Assert.Equal(10, events.Last().OldStartingIndex);
            Assert.Equal(11, list[10]);
            Assert.False(list.Remove(12345));

            provider.Source.Clear();
            list.Clear();
            Assert.Empty(list);
        }

        private class PostingContext : SynchronizationContext
        {
            public int Posts;
            public override void Post(SendOrPostCallback d, object state) { Posts++; d(state); }
        }

        [Fact]
        public async Task AsyncObservableCollection_PostsOtherThreadsChangesToItsCreator()
        {
            var context = new PostingContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            AsyncObservableCollection<int> list;
            try { list = new AsyncObservableCollection<int>(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
            int changes = 0;
            list.CollectionChanged += (s, e) => changes++;

            await Task.Run(() => list.Add(1));
            Assert.Equal(1, changes);
            Assert.True(context.Posts >= 1);
        }

        [Fact]
        public void ObservableCollectionExtension_RangesRaiseOneReset()
        {
            var list = new ObservableCollectionExtension<int>(new[] { 1, 2, 2 });
            var events = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => events.Add(e.Action);

            list.AddRange(new List<int> { 3, 4 });
            list.RemoveRange(new[] { 2, 2, 9 });
            list.AddRange(new int[0]);

            Assert.Equal(new[] { 1, 3, 4 }, list);
            Assert.Equal(2, events.Count);
            Assert.All(events, a => Assert.True(a == NotifyCollectionChangedAction.Reset));
        }
    }
}
