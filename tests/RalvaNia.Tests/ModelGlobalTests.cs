using System;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Service.Static;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// SyreBex.Global: the space check of the transfer queue TaskManager&lt;T&gt;.
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class ModelGlobalTests
    {
        #region TaskManager

        /// <summary>
        /// A transfer task type of its own, so the TaskManager singleton of this test is not shared.
        /// </summary>
        public class CopyTask : CloudTask { }

        /// <summary>
        /// Below the check point, the space check asks AppManager.QuerySpace (RefaceSpace, as
        /// MainWindow registers it) for the cloud's figures first, and judges a task's size by them.
        /// </summary>
        [Fact]
        public void TaskManager_SpaceCheckBelowTheCheckPoint_TakesTheCloudsFigures()
        {
            var server = new CloudServer.Server();
            server.Start(0, 0);
            var manager = TaskManager<CopyTask>.Instance;
            var saved = (ShareData.PcclientProperties, ShareData.AllSpace, ShareData.UsedSpace, ShareData.LocalUsedSpace, AppManager.Instance.QuerySpace);
            JobSetup.Common(server);
            string uid = JobSetup.SignIn(server, "space");
            lock (server.State.Sync)
            {
                CloudServer.UserData user = server.State.User(uid);
                user.QuotaTotal = 1L << 30;
                user.DriveFiles["d1"] = new CloudServer.DriveFile { Id = "d1", Size = (1L << 30) - (100L << 20) };
            }
            ShareData.AllSpace = ShareData.UsedSpace = ShareData.LocalUsedSpace = 0;
            AppManager.Instance.QuerySpace = RefaceSpace.Instance;
            manager.Init(2);
            try
            {
                Assert.True(manager.HasEnoughSpace());
                Assert.Equal(1L << 30, ShareData.AllSpace);
                Assert.True(manager.HasEnoughSpace(80L << 20));
                Assert.False(manager.HasEnoughSpace(95L << 20));
            }
            finally
            {
                manager.UnInit();
                server.Stop();
                JobSetup.ForgetUser(uid);
                JobSetup.Forget();
                (ShareData.PcclientProperties, ShareData.AllSpace, ShareData.UsedSpace, ShareData.LocalUsedSpace, AppManager.Instance.QuerySpace) = saved;
            }
        }

        #endregion
    }
}
