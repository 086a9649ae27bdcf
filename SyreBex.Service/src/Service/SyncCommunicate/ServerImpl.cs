/*
 * Implements the SyncCommunicateService.SyncIface.ISync callbacks with mostly empty members, so
 * most pushes are accepted and ignored. Only a few have any effect. Three of the Cpp-to-CSharp
 * notifications write a trace log, PushATLost asks for a new access token, and PushIsLogout stops
 * the sync monitor after a pause. Members that return a value give fixed results.
 */
using Newtonsoft.Json;
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;


namespace SyreBex.Service.SyncCommunicate
{
  public class ServerImpl : SyncCommunicateService.SyncIface.ISync
    {



        public void CloudSyncToMainReserved(string pushcallback)
        {

        }

        /// <summary>
        /// The flag is ignored. Only a trace entry tagged DownloadTask is written, and the upload
        /// and sync-complete callbacks below follow the same pattern.
        /// </summary>
        public void CppCallCSharpDownloadTask(bool isHasUploadTask)
        {
            LogHelper.WriteEndTraceLog(ModuleType.SyncService, UpLogType.SyncTransfer, GetType().Name, "DownloadTask");
        }

        public void CppCallCSharpSyncComplete(bool syncComplete)
        {
            LogHelper.WriteEndTraceLog(ModuleType.SyncService, UpLogType.SyncTransfer, GetType().Name, "SyncComplete");
        }

        public void CppCallCSharpUploadTask(bool isHasUploadTask)
        {
            LogHelper.WriteEndTraceLog(ModuleType.SyncService, UpLogType.SyncTransfer, GetType().Name, "UploadTask");
        }

        /// <summary>
        /// Returns true without doing anything.
        /// </summary>
        public bool CSharpCallCppLogout()
        {
            return true;
        }

        public void CSharpCallCppSyncStatue(bool syncStatue)
        {

        }

        /// <summary>
        /// Returns 0 for any path.
        /// </summary>
        public int GetFileState(string filepath)
        {
            return 0;
        }

        public void MainToCloudSyncReserved(string pushInfo)
        {

        }

        public void PushAT(string accessToken)
        {

        }

        public void PushATLost(string ATLost)
        {
            // The returned token is discarded, so any effect happens inside RTChangeAT.GetAT.
            Service.Static.RTChangeAT.GetAT(Global.ShareData.UserInfo.RT);
        }

        public void PushDeviceToken(string deviceToken)
        {

        }

        public void PushIllegalFileModified(string IllegalFileModified)
        {

        }

        public void PushIllegalFilename(string IllegalFilename)
        {

        }
  
        public void PushIsLogin(string IsLogin)
        {
          
        }

        public void PushIsLogout(string IsLogout)
        {
            // Blocks the calling thread for 3 s, then runs the same monitor reset and stop that
            // IPCServer runs on a pool thread for status command 8.
            System.Threading.Thread.Sleep(3000);
            MonitorHelper.Instance.MonitorReset(true);
            MonitorHelper.Instance.StopSyncMonitor();
        }
    
        public void PushIsOffline(string IsOffline)
        {

        }

        public void PushIsOnline(string IsOnline)
        {

        }

        public void PushIsQuit(string IsQuit)
        {
         
        }

        public void PushIsSwitchClosed(string IsSwitchClosed)
        {
        
        }

        public void PushIsSwitchOpen(string IsSwitchOpen)
        {
      
        }

        public void PushLogSwitch(bool isLogSwitchOn)
        {

        }

        public void PushMessage(string Id)
        {

        }


        public void PushModifiedRootSucceed(string ModifiedRootSucceed)
        {

        }

        public void PushModifiedSyncRoot(string ModifiedSyncRoot)
        {
        
        }
        public void PushOMChanged(string OMConfigData)
        {
   
        }

        public void PushSpaceNotEnough(string SpaceNotEnough)
        {

        }

        public void PushSpaceReleased(string SpaceReleased)
        {

        }

        public void PushSyncCompleted(string SyncCompleted)
        {

        }

        public void PushSyncRoot(string SyncRoot)
        {

        }

        public void PushUserId(string userId)
        {

        }

        /// <summary>
        /// Returns 0 without reading the paths.
        /// </summary>
        public int SendFilePaths(string filePaths)
        {
            return 0;
        }
    }
}
