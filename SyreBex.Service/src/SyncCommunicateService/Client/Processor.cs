/*
 * Dispatches incoming Thrift calls to an ISync handler and writes each reply back on the output
 * protocol. Process reads the message header and looks the method name up in processMap_. An
 * unknown name gets an UnknownMethod exception reply. A known name goes to its _Process method,
 * which reads the argument struct, ends the input message, then hands a result struct and a
 * handler call to Reply. Reply runs the call and writes either the result or an InternalError
 * exception, so each handled request is answered with exactly one message carrying the caller's
 * sequence id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

using SyncCommunicateService.SyncIface;

namespace SyncCommunicateService.Client
{
  /// <summary>
  /// Serves the sync-engine service: reads each call, runs it on the handler and writes the reply.
  /// </summary>
  public class Processor : TProcessor
  {
    /// <summary>
    /// Common shape of every handler in processMap_; the sequence id read from the request header
    /// is passed through so the reply can be matched to its call.
    /// </summary>
    protected delegate void ProcessFunction(int seqid, TProtocol iprot, TProtocol oprot);
    /// <summary>
    /// Every handler lambda calls into this object; it is set once in the constructor and never
    /// replaced.
    /// </summary>
    private ISync iface_;
    /// <summary>
    /// Keys are the exact method names sent on the wire, compared with the default case-sensitive
    /// string comparer, so a name differing only in case falls into the unknown-method path.
    /// </summary>
    protected Dictionary<string, ProcessFunction> processMap_ = new Dictionary<string, ProcessFunction>();

    public Processor(ISync iface)
    {
      iface_ = iface;
      // Assigning through the indexer overwrites any earlier entry, so registering the same name
      // twice keeps only the later handler. A new method needs an entry here and a matching
      // _Process method.
      processMap_["PushUserId"] = PushUserId_Process;
      processMap_["PushAT"] = PushAT_Process;
      processMap_["PushIsOffline"] = PushIsOffline_Process;
      processMap_["PushATLost"] = PushATLost_Process;
      processMap_["PushIsOnline"] = PushIsOnline_Process;
      processMap_["PushIllegalFilename"] = PushIllegalFilename_Process;
      processMap_["PushSpaceNotEnough"] = PushSpaceNotEnough_Process;
      processMap_["PushIllegalFileModified"] = PushIllegalFileModified_Process;
      processMap_["PushIsLogout"] = PushIsLogout_Process;
      processMap_["PushIsQuit"] = PushIsQuit_Process;
      processMap_["PushSpaceReleased"] = PushSpaceReleased_Process;
      processMap_["PushIsLogin"] = PushIsLogin_Process;
      processMap_["PushIsSwitchOpen"] = PushIsSwitchOpen_Process;
      processMap_["PushIsSwitchClosed"] = PushIsSwitchClosed_Process;
      processMap_["PushSyncCompleted"] = PushSyncCompleted_Process;
      processMap_["PushMessage"] = PushMessage_Process;
      processMap_["PushSyncRoot"] = PushSyncRoot_Process;
      processMap_["PushModifiedSyncRoot"] = PushModifiedSyncRoot_Process;
      processMap_["PushModifiedRootSucceed"] = PushModifiedRootSucceed_Process;
      processMap_["MainToCloudSyncReserved"] = MainToCloudSyncReserved_Process;
      processMap_["CloudSyncToMainReserved"] = CloudSyncToMainReserved_Process;
      processMap_["GetFileState"] = GetFileState_Process;
      processMap_["SendFilePaths"] = SendFilePaths_Process;
      processMap_["CSharpCallCppSyncStatue"] = CSharpCallCppSyncStatue_Process;
      processMap_["CppCallCSharpSyncComplete"] = CppCallCSharpSyncComplete_Process;
      processMap_["CppCallCSharpUploadTask"] = CppCallCSharpUploadTask_Process;
      processMap_["CppCallCSharpDownloadTask"] = CppCallCSharpDownloadTask_Process;
      processMap_["CSharpCallCppLogout"] = CSharpCallCppLogout_Process;
      processMap_["PushDeviceToken"] = PushDeviceToken_Process;
      processMap_["PushLogSwitch"] = PushLogSwitch_Process;
      processMap_["PushOMChanged"] = PushOMChanged_Process;
    }

    /// <summary>
    /// Handles one request per call. It returns true once a message has been answered, including
    /// the unknown-method case, and false only when an IOException escapes. Any other exception,
    /// such as a transport error rethrown by Reply, propagates to the caller.
    /// </summary>
    public bool Process(TProtocol iprot, TProtocol oprot)
    {
      try
      {
        TMessage msg = iprot.ReadMessageBegin();
        ProcessFunction fn;
        // TryGetValue leaves fn null for an unregistered name, which the check below relies on.
        processMap_.TryGetValue(msg.Name, out fn);
        if (fn == null)
        {
          // The argument struct of an unknown call is still unread, so it is skipped and the
          // message ended; otherwise the next ReadMessageBegin would start in the middle of these
          // bytes.
          TProtocolUtil.Skip(iprot, TType.Struct);
          iprot.ReadMessageEnd();
          TApplicationException x = new TApplicationException (TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'");
          // The error reply reuses the request's name and sequence id with the Exception message
          // type, so the client can match it to its pending call.
          oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
          x.Write(oprot);
          oprot.WriteMessageEnd();
          oprot.Transport.Flush();
          return true;
        }
        // The handler reads the rest of the request and writes the reply itself; Process does not
        // touch either protocol after this.
        fn(msg.SeqID, iprot, oprot);
      }
      catch (IOException)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// The handler is invoked before anything is written, so a throwing handler leaves the output
    /// untouched and an exception message can be written in place of the reply. For methods with a
    /// return value, the lambda stores it in result.Success before result is serialized.
    /// </summary>
    private void Reply(string name, int seqid, TProtocol oprot, TBase result, Action call)
    {
      try
      {
        call();
        oprot.WriteMessageBegin(new TMessage(name, TMessageType.Reply, seqid));
        result.Write(oprot);
      }
      catch (TTransportException)
      {
        // A transport failure is not answered; it is rethrown before WriteMessageEnd and Flush
        // run.
        throw;
      }
      catch (Exception ex)
      {
        // Any other handler failure is logged to standard error with its full text.
        Console.Error.WriteLine("Error occurred in processor:");
        Console.Error.WriteLine(ex.ToString());
        // The client only receives this fixed InternalError text, not the handler's exception
        // details.
        TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
        oprot.WriteMessageBegin(new TMessage(name, TMessageType.Exception, seqid));
        x.Write(oprot);
      }
      // Reached by both the reply and the exception branch, so each answered request is closed and
      // flushed once.
      oprot.WriteMessageEnd();
      oprot.Transport.Flush();
    }

    /// <summary>
    /// Each _Process method follows this order: read the argument struct, end the input message,
    /// create an empty result, then call Reply. The input must be fully consumed before the handler
    /// runs and before any reply is written.
    /// </summary>
    public void PushUserId_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushUserId_args args = new PushUserId_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushUserId_result result = new PushUserId_result();
      // The result is passed as constructed, since this handler returns nothing. With sequence id
      // 7 in the request, the Reply message also carries 7.
      Reply("PushUserId", seqid, oprot, result, () => iface_.PushUserId(args.UserId));
    }

    public void PushAT_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushAT_args args = new PushAT_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushAT_result result = new PushAT_result();
      // The token value passes straight from the decoded arguments to the handler, with no checks
      // here.
      Reply("PushAT", seqid, oprot, result, () => iface_.PushAT(args.AccessToken));
    }

    public void PushIsOffline_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushIsOffline_args args = new PushIsOffline_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushIsOffline_result result = new PushIsOffline_result();
      Reply("PushIsOffline", seqid, oprot, result, () => iface_.PushIsOffline(args.IsOffline));
    }

    public void PushATLost_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushATLost_args args = new PushATLost_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushATLost_result result = new PushATLost_result();
      // Like the other notification handlers, the client gets an empty Reply once the handler
      // returns, or an InternalError exception if it throws.
      Reply("PushATLost", seqid, oprot, result, () => iface_.PushATLost(args.ATLost));
    }

    public void PushIsOnline_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushIsOnline_args args = new PushIsOnline_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushIsOnline_result result = new PushIsOnline_result();
      Reply("PushIsOnline", seqid, oprot, result, () => iface_.PushIsOnline(args.IsOnline));
    }

    public void PushIllegalFilename_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushIllegalFilename_args args = new PushIllegalFilename_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushIllegalFilename_result result = new PushIllegalFilename_result();
      Reply("PushIllegalFilename", seqid, oprot, result, () => iface_.PushIllegalFilename(args.IllegalFilename));
    }

    public void PushSpaceNotEnough_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushSpaceNotEnough_args args = new PushSpaceNotEnough_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushSpaceNotEnough_result result = new PushSpaceNotEnough_result();
      Reply("PushSpaceNotEnough", seqid, oprot, result, () => iface_.PushSpaceNotEnough(args.SpaceNotEnough));
    }

    public void PushIllegalFileModified_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushIllegalFileModified_args args = new PushIllegalFileModified_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushIllegalFileModified_result result = new PushIllegalFileModified_result();
      Reply("PushIllegalFileModified", seqid, oprot, result, () => iface_.PushIllegalFileModified(args.IllegalFileModified));
    }

    public void PushIsLogout_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushIsLogout_args args = new PushIsLogout_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushIsLogout_result result = new PushIsLogout_result();
      Reply("PushIsLogout", seqid, oprot, result, () => iface_.PushIsLogout(args.IsLogout));
    }

    public void PushIsQuit_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushIsQuit_args args = new PushIsQuit_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushIsQuit_result result = new PushIsQuit_result();
      Reply("PushIsQuit", seqid, oprot, result, () => iface_.PushIsQuit(args.IsQuit));
    }

    public void PushSpaceReleased_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushSpaceReleased_args args = new PushSpaceReleased_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushSpaceReleased_result result = new PushSpaceReleased_result();
      Reply("PushSpaceReleased", seqid, oprot, result, () => iface_.PushSpaceReleased(args.SpaceReleased));
    }

    public void PushIsLogin_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushIsLogin_args args = new PushIsLogin_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushIsLogin_result result = new PushIsLogin_result();
      Reply("PushIsLogin", seqid, oprot, result, () => iface_.PushIsLogin(args.IsLogin));
    }

    public void PushIsSwitchOpen_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushIsSwitchOpen_args args = new PushIsSwitchOpen_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushIsSwitchOpen_result result = new PushIsSwitchOpen_result();
      Reply("PushIsSwitchOpen", seqid, oprot, result, () => iface_.PushIsSwitchOpen(args.IsSwitchOpen));
    }

    public void PushIsSwitchClosed_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushIsSwitchClosed_args args = new PushIsSwitchClosed_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushIsSwitchClosed_result result = new PushIsSwitchClosed_result();
      Reply("PushIsSwitchClosed", seqid, oprot, result, () => iface_.PushIsSwitchClosed(args.IsSwitchClosed));
    }

    public void PushSyncCompleted_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushSyncCompleted_args args = new PushSyncCompleted_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushSyncCompleted_result result = new PushSyncCompleted_result();
      Reply("PushSyncCompleted", seqid, oprot, result, () => iface_.PushSyncCompleted(args.SyncCompleted));
    }

    public void PushMessage_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushMessage_args args = new PushMessage_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushMessage_result result = new PushMessage_result();
      // The handler receives the Id field of the arguments.
      Reply("PushMessage", seqid, oprot, result, () => iface_.PushMessage(args.Id));
    }

    public void PushSyncRoot_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushSyncRoot_args args = new PushSyncRoot_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushSyncRoot_result result = new PushSyncRoot_result();
      Reply("PushSyncRoot", seqid, oprot, result, () => iface_.PushSyncRoot(args.SyncRoot));
    }

    public void PushModifiedSyncRoot_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushModifiedSyncRoot_args args = new PushModifiedSyncRoot_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushModifiedSyncRoot_result result = new PushModifiedSyncRoot_result();
      Reply("PushModifiedSyncRoot", seqid, oprot, result, () => iface_.PushModifiedSyncRoot(args.ModifiedSyncRoot));
    }

    public void PushModifiedRootSucceed_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushModifiedRootSucceed_args args = new PushModifiedRootSucceed_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushModifiedRootSucceed_result result = new PushModifiedRootSucceed_result();
      Reply("PushModifiedRootSucceed", seqid, oprot, result, () => iface_.PushModifiedRootSucceed(args.ModifiedRootSucceed));
    }

    public void MainToCloudSyncReserved_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      MainToCloudSyncReserved_args args = new MainToCloudSyncReserved_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      MainToCloudSyncReserved_result result = new MainToCloudSyncReserved_result();
      // Only the PushInfo field of the arguments reaches the handler.
      Reply("MainToCloudSyncReserved", seqid, oprot, result, () => iface_.MainToCloudSyncReserved(args.PushInfo));
    }

    public void CloudSyncToMainReserved_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      CloudSyncToMainReserved_args args = new CloudSyncToMainReserved_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      CloudSyncToMainReserved_result result = new CloudSyncToMainReserved_result();
      // Only the Pushcallback field of the arguments reaches the handler.
      Reply("CloudSyncToMainReserved", seqid, oprot, result, () => iface_.CloudSyncToMainReserved(args.Pushcallback));
    }

    public void GetFileState_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      GetFileState_args args = new GetFileState_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      GetFileState_result result = new GetFileState_result();
      // The assignment sits inside the lambda, so Success is only set when GetFileState returns
      // normally. If it throws, result is never written and an exception message is sent instead.
      Reply("GetFileState", seqid, oprot, result, () => result.Success = iface_.GetFileState(args.Filepath));
    }

    public void SendFilePaths_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      SendFilePaths_args args = new SendFilePaths_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      SendFilePaths_result result = new SendFilePaths_result();
      // As with GetFileState, the handler's return value travels back in result.Success.
      Reply("SendFilePaths", seqid, oprot, result, () => result.Success = iface_.SendFilePaths(args.FilePaths));
    }

    public void CSharpCallCppSyncStatue_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      CSharpCallCppSyncStatue_args args = new CSharpCallCppSyncStatue_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      CSharpCallCppSyncStatue_result result = new CSharpCallCppSyncStatue_result();
      // Only the SyncStatue field of the arguments reaches the handler.
      Reply("CSharpCallCppSyncStatue", seqid, oprot, result, () => iface_.CSharpCallCppSyncStatue(args.SyncStatue));
    }

    public void CppCallCSharpSyncComplete_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      CppCallCSharpSyncComplete_args args = new CppCallCSharpSyncComplete_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      CppCallCSharpSyncComplete_result result = new CppCallCSharpSyncComplete_result();
      Reply("CppCallCSharpSyncComplete", seqid, oprot, result, () => iface_.CppCallCSharpSyncComplete(args.SyncComplete));
    }

    public void CppCallCSharpUploadTask_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      CppCallCSharpUploadTask_args args = new CppCallCSharpUploadTask_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      CppCallCSharpUploadTask_result result = new CppCallCSharpUploadTask_result();
      // The handler receives the IsHasUploadTask field.
      Reply("CppCallCSharpUploadTask", seqid, oprot, result, () => iface_.CppCallCSharpUploadTask(args.IsHasUploadTask));
    }

    public void CppCallCSharpDownloadTask_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      CppCallCSharpDownloadTask_args args = new CppCallCSharpDownloadTask_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      CppCallCSharpDownloadTask_result result = new CppCallCSharpDownloadTask_result();
      // The handler receives the IsHasUploadTask field of the download-task arguments.
      Reply("CppCallCSharpDownloadTask", seqid, oprot, result, () => iface_.CppCallCSharpDownloadTask(args.IsHasUploadTask));
    }

    public void CSharpCallCppLogout_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      // This call has no parameters, but the empty argument struct is still read so the stream
      // stays aligned for the next message.
      CSharpCallCppLogout_args args = new CSharpCallCppLogout_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      CSharpCallCppLogout_result result = new CSharpCallCppLogout_result();
      // The handler's return value is stored in result.Success before the reply is written.
      Reply("CSharpCallCppLogout", seqid, oprot, result, () => result.Success = iface_.CSharpCallCppLogout());
    }

    public void PushDeviceToken_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushDeviceToken_args args = new PushDeviceToken_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushDeviceToken_result result = new PushDeviceToken_result();
      // The device token is forwarded unchanged to the handler.
      Reply("PushDeviceToken", seqid, oprot, result, () => iface_.PushDeviceToken(args.DeviceToken));
    }

    public void PushLogSwitch_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushLogSwitch_args args = new PushLogSwitch_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushLogSwitch_result result = new PushLogSwitch_result();
      // The handler receives the IsLogSwitchOn field.
      Reply("PushLogSwitch", seqid, oprot, result, () => iface_.PushLogSwitch(args.IsLogSwitchOn));
    }

    public void PushOMChanged_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushOMChanged_args args = new PushOMChanged_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushOMChanged_result result = new PushOMChanged_result();
      // The OMConfigData field is forwarded as decoded, and the reply is written only after the
      // handler returns.
      Reply("PushOMChanged", seqid, oprot, result, () => iface_.PushOMChanged(args.OMConfigData));
    }
  }
}
