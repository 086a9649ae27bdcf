using System;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// Part 007 (SyreBex.Global): the space check of the transfer queue TaskManager&lt;T&gt;.
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class ModelGlobalTests
    {
        #region TaskManager

        /// <summary>
        /// A transfer task type of its own, so the TaskManager singleton of this test is not shared.
        /// </summary>
        public class CopyTask : CloudTask { }

        private class QuerySpaceStub : IQuerySpace
        {
            public int Calls;
            public DateTime? Answer;

            public DateTime? QuerySpace(bool isDetail)
            {
                Calls++;
                return Answer;
            }
        }

        /// <summary>
        /// Below the check point, the space check asks AppManager.QuerySpace (RefaceSpace in the
        /// program) first and fails while that query fails.
        /// </summary>
        [Fact]
        public void TaskManager_SpaceCheckAsksAppManagerQuerySpace()
        {
            var manager = TaskManager<CopyTask>.Instance;
            var query = new QuerySpaceStub();
            var saved = (ShareData.PcclientProperties, ShareData.AllSpace, ShareData.UsedSpace, ShareData.LocalUsedSpace, AppManager.Instance.QuerySpace);
            ShareData.PcclientProperties = new SyreBex.Model.ServiceModel.PcclientProperties();
            ShareData.AllSpace = 1L << 30;
            ShareData.UsedSpace = (1L << 30) - (100L << 20);
            ShareData.LocalUsedSpace = 0;
            AppManager.Instance.QuerySpace = query;
            manager.Init(2);
            try
            {
                Assert.False(manager.HasEnoughSpace());
                query.Answer = DateTime.Now;
                Assert.True(manager.HasEnoughSpace());
                Assert.Equal(2, query.Calls);
                Assert.Equal(query.Answer.Value, ShareData.LastRefaceSpaceTime);
                Assert.True(manager.HasEnoughSpace(80L << 20));
                Assert.False(manager.HasEnoughSpace(95L << 20));
            }
            finally
            {
                manager.UnInit();
                (ShareData.PcclientProperties, ShareData.AllSpace, ShareData.UsedSpace, ShareData.LocalUsedSpace, AppManager.Instance.QuerySpace) = saved;
            }
        }

        #endregion
    }
}
