using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SyreBex.Common;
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
