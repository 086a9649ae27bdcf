using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace SyncCommunicateService.SyncIface
{
        /// <summary>
        /// Thrift contract between the main program and the sync process. Both sides must share the
        /// same method names and signatures, so any change needs matching generated code on both
        /// ends.
        /// </summary>
        public interface ISync {
          /// <summary>
          /// Push UserId to Cloud Sync process.
          /// </summary>
          /// <param name="userId"></param>
          void PushUserId(string userId);

          /// <summary>
          /// Push Access Token to Cloud Sync process.
          /// </summary>
          /// <param name="accessToken"></param>
          void PushAT(string accessToken);

          /// <summary>
          /// Push Is Offline to Cloud Sync process.
          /// </summary>
          /// <param name="IsOffline"></param>
          void PushIsOffline(string IsOffline);

          /// <summary>
          /// Push AT Lost to Cloud Sync process.
          /// </summary>
          /// <param name="ATLost"></param>
          void PushATLost(string ATLost);

          /// <summary>
          /// Push Is Online to Cloud Sync process.
          /// </summary>
          /// <param name="IsOnline"></param>
          void PushIsOnline(string IsOnline);

          /// <summary>
          /// Push Illegal Space Name to Cloud Sync process.
          /// </summary>
          /// <param name="IllegalFilename"></param>
          void PushIllegalFilename(string IllegalFilename);

          /// <summary>
          /// Push Space Not Enough to Cloud Sync process.
          /// </summary>
          /// <param name="SpaceNotEnough"></param>
          void PushSpaceNotEnough(string SpaceNotEnough);

          /// <summary>
          /// Push Illegal Space Modification to Cloud Sync process.
          /// </summary>
          /// <param name="IllegalFileModified"></param>
          void PushIllegalFileModified(string IllegalFileModified);

          /// <summary>
          /// Push Is Logout to Cloud Sync process.
          /// </summary>
          /// <param name="IsLogout"></param>
          void PushIsLogout(string IsLogout);

          /// <summary>
          /// Push Quit to Cloud Sync process.
          /// </summary>
          /// <param name="IsQuit"></param>
          void PushIsQuit(string IsQuit);

          /// <summary>
          /// Push Space Released to Cloud Sync process.
          /// </summary>
          /// <param name="SpaceReleased"></param>
          void PushSpaceReleased(string SpaceReleased);

          /// <summary>
          /// Push Is Login to Cloud Sync process.
          /// </summary>
          /// <param name="IsLogin"></param>
          void PushIsLogin(string IsLogin);

          /// <summary>
          /// Push Sync Switch to Cloud Sync process.
          /// </summary>
          /// <param name="IsSwitchOpen"></param>
          void PushIsSwitchOpen(string IsSwitchOpen);

          /// <summary>
          /// Push Sync Switch to Cloud Sync process.
          /// </summary>
          /// <param name="IsSwitchClosed"></param>
          void PushIsSwitchClosed(string IsSwitchClosed);

          /// <summary>
          /// Push Sync Completed to Cloud Sync process.
          /// </summary>
          /// <param name="SyncCompleted"></param>
          void PushSyncCompleted(string SyncCompleted);

          /// <summary>
          /// The string argument is an identifier for the message being pushed.
          /// </summary>
          void PushMessage(string Id);

          /// <summary>
          /// Push SyncRoot to Cloud Sync Process
          /// </summary>
          /// <param name="SyncRoot"></param>
          void PushSyncRoot(string SyncRoot);

          /// <summary>
          /// Push ModifiedSyncRoot to Cloud Sync Process
          /// </summary>
          /// <param name="ModifiedSyncRoot"></param>
          void PushModifiedSyncRoot(string ModifiedSyncRoot);

          /// <summary>
          /// Push ModifiedRootSucceed to Cloud Sync Process
          /// </summary>
          /// <param name="ModifiedRootSucceed"></param>
          void PushModifiedRootSucceed(string ModifiedRootSucceed);

          /// <summary>
          /// Spare main-to-sync channel. It lets new payloads be sent without changing this
          /// contract.
          /// </summary>
          void MainToCloudSyncReserved(string pushInfo);

          /// <summary>
          /// Spare sync-to-main channel. It is the counterpart of MainToCloudSyncReserved.
          /// </summary>
          void CloudSyncToMainReserved(string pushcallback);

          /// <summary>
          /// Returns the sync state of one file path as a plain int. Both processes must agree on
          /// what each number means.
          /// </summary>
          int GetFileState(string filepath);

          /// <summary>
          /// All paths travel in one string, so the sender and receiver must use the same packing
          /// format.
          /// </summary>
          int SendFilePaths(string filePaths);

          /// <summary>
          /// Methods prefixed CSharpCallCpp are called from the main program, and CppCallCSharp
          /// ones from the sync process.
          /// </summary>
          void CSharpCallCppSyncStatue(bool syncStatue);
          void CppCallCSharpSyncComplete(bool syncComplete);
          /// <summary>
          /// True means at least one upload task exists.
          /// </summary>
          void CppCallCSharpUploadTask(bool isHasUploadTask);
          void CppCallCSharpDownloadTask(bool isHasUploadTask);

          /// <summary>
          /// Unlike the Push methods, this returns a result, so the caller waits for the sync
          /// process to answer.
          /// </summary>
          bool CSharpCallCppLogout();
          /// <summary>
          /// The device token is sent as given, with no parsing on this side.
          /// </summary>
          void PushDeviceToken(string deviceToken);

          /// <summary>
          /// Push logSwitch to Cloud Sync Process
          /// </summary>
          /// <param name="isLogSwitchOn"></param>
          void PushLogSwitch(bool isLogSwitchOn);

          /// <summary>
          /// Push operation and maintenance raw data to Cloud Sync Process
          /// </summary>
          /// <param name="OMConfigData"></param>
          void PushOMChanged(string OMConfigData);
        }
}
