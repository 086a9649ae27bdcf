/*
 * Sends calls to a remote Thrift service and reads each reply before returning. Every operation
 * has a send_ half and a recv_ half. The send_ half writes a Call message holding one argument (or
 * none) to the output protocol and flushes it. The recv_ half then blocks until it has read one
 * reply from the input protocol. Replies are matched to calls only by order: recv_ never looks at
 * the reply's name or sequence id. The two protocol fields are the only shared state, so calls on
 * one instance must not overlap.
 */
using System;

namespace SyncCommunicateService.Client {
/// <summary>
/// The input and output protocols may be two objects or one object used both ways. Callers may run
/// the send_ and recv_ halves themselves, but every send_ needs its own recv_ before the next
/// send_. Otherwise a reply is read by the wrong method and its bytes are misread.
/// </summary>
public class Client : IDisposable, global::SyncCommunicateService.SyncIface.Iface, global::SyncCommunicateService.SyncIface.ISync {
    /// <summary>
    /// Every recv_ method reads from this protocol and nothing else. Nothing in this class opens
    /// its transport, so the transport must be ready before the first call.
    /// </summary>
    protected Thrift.Protocol.TProtocol iprot_;
    /// <summary>
    /// Every send_ method writes to this protocol and flushes its Transport. If it is the same
    /// object as iprot_, writes and reads share one stream.
    /// </summary>
    protected Thrift.Protocol.TProtocol oprot_;
    /// <summary>
    /// This value is stamped into the header of every outgoing call. No code in this class assigns
    /// it, so it stays 0 unless a subclass sets it. recv_ methods never compare it with the reply.
    /// </summary>
    protected int seqid_;
    /// <summary>
    /// Set on the first Dispose(bool) call, whatever the argument. Later calls then leave the
    /// protocols alone.
    /// </summary>
    private bool _IsDisposed;
    /// <summary>
    /// Uses one protocol for both directions, which suits a transport that reads and writes over a
    /// single connection. Both fields then point to the same object.
    /// </summary>
    public Client(Thrift.Protocol.TProtocol prot) : this(prot, prot) {}
    /// <summary>
    /// Stores the protocols without checking them. A null protocol only fails on the first call,
    /// with a NullReferenceException thrown inside a send_ or recv_ method.
    /// </summary>
    public Client(Thrift.Protocol.TProtocol iprot, Thrift.Protocol.TProtocol oprot) {
        iprot_ = iprot;
        oprot_ = oprot;
    }
    /// <summary>
    /// Returns the same instance the client reads from. Reading from it or disposing it outside the
    /// client moves the stream under the next recv_.
    /// </summary>
    public Thrift.Protocol.TProtocol InputProtocol {get { return iprot_; }}
    /// <summary>
    /// Returns the same instance the client writes to. Writing to it outside a send_ puts extra
    /// bytes into the stream the server reads.
    /// </summary>
    public Thrift.Protocol.TProtocol OutputProtocol {get { return oprot_; }}
    /// <summary>
    /// Only ever passes true. This class has no finalizer, so the false path runs only if a
    /// subclass calls it.
    /// </summary>
    public void Dispose() {
        Dispose(true);
    }
    /// <summary>
    /// When disposing is true and the client is not yet disposed, disposes iprot_ first and then
    /// oprot_. Each protocol is checked for null on its own, so a client with one missing protocol
    /// can still be disposed. The flag is set even when disposing is false, so a later
    /// Dispose(true) skips the protocols.
    /// </summary>
    protected virtual void Dispose(Boolean disposing) {
        if (!_IsDisposed)
        {
            if (disposing)
            {
                if (iprot_ != null)
                {
                    ((IDisposable)iprot_).Dispose();
                }
                if (oprot_ != null)
                {
                    ((IDisposable)oprot_).Dispose();
                }
            }
        }
        // Because this sits outside the guard, repeated Dispose calls do nothing after the first.
        _IsDisposed = true;
    }

    /// <summary>
    /// Blocks until the reply is read. Transport errors from the send, and any exception thrown by
    /// the receive, reach the caller unchanged.
    /// </summary>
    public void PushUserId(string userId)
    {
      send_PushUserId(userId);
      recv_PushUserId();
    }

    /// <summary>
    /// Writes in a fixed order: the header with the wire name, type Call and seqid_, then the args
    /// struct, then the message end. Flush comes last because buffered or framed transports hold
    /// bytes until flushed. Without it, recv_ could wait for a reply to a call that was never sent.
    /// </summary>
    public void send_PushUserId(string userId)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushUserId", Thrift.Protocol.TMessageType.Call, seqid_));
      PushUserId_args args = new PushUserId_args();
      args.UserId = userId;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Reads exactly one reply message. If its type is Exception, the body is a
    /// TApplicationException. It is read, and the message end consumed, before the throw, so the
    /// stream is left at the next message boundary. Otherwise the result struct is read even though
    /// this operation returns nothing. Skipping that read would leave the struct's bytes to be
    /// misread by the next recv_.
    /// </summary>
    public void recv_PushUserId()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushUserId_result result = new PushUserId_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends the access token string unchanged and waits for an empty reply. The client does no
    /// length or format check, so empty text is sent as it is.
    /// </summary>
    public void PushAT(string accessToken)
    {
      send_PushAT(accessToken);
      recv_PushAT();
    }

    public void send_PushAT(string accessToken)
    {
      // The literal "PushAT" is what the receiving side dispatches on. Renaming the C# method is
      // harmless, but changing this string breaks the call.
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushAT", Thrift.Protocol.TMessageType.Call, seqid_));
      PushAT_args args = new PushAT_args();
      args.AccessToken = accessToken;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushAT()
    {
      // Throws TApplicationException when the reply is of type Exception. Returns nothing on a
      // normal reply, since the result struct is read only to consume it.
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushAT_result result = new PushAT_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Although the name reads like a yes/no state, the value travels as a string. No parsing
    /// happens here.
    /// </summary>
    public void PushIsOffline(string IsOffline)
    {
      send_PushIsOffline(IsOffline);
      recv_PushIsOffline();
    }

    public void send_PushIsOffline(string IsOffline)
    {
      // The header, args and end marker must be written in this order before the flush, or the
      // receiver cannot frame the call.
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushIsOffline", Thrift.Protocol.TMessageType.Call, seqid_));
      PushIsOffline_args args = new PushIsOffline_args();
      args.IsOffline = IsOffline;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushIsOffline()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushIsOffline_result result = new PushIsOffline_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the ATLost field and returns once an empty reply has been read.
    /// </summary>
    public void PushATLost(string ATLost)
    {
      send_PushATLost(ATLost);
      recv_PushATLost();
    }

    public void send_PushATLost(string ATLost)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushATLost", Thrift.Protocol.TMessageType.Call, seqid_));
      PushATLost_args args = new PushATLost_args();
      args.ATLost = ATLost;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushATLost()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushATLost_result result = new PushATLost_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the IsOnline field. The call does not return until the reply has been
    /// read.
    /// </summary>
    public void PushIsOnline(string IsOnline)
    {
      send_PushIsOnline(IsOnline);
      recv_PushIsOnline();
    }

    public void send_PushIsOnline(string IsOnline)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushIsOnline", Thrift.Protocol.TMessageType.Call, seqid_));
      PushIsOnline_args args = new PushIsOnline_args();
      args.IsOnline = IsOnline;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushIsOnline()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushIsOnline_result result = new PushIsOnline_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Passes the filename text through unchanged. Any check on the name is done by whatever
    /// handles the call, not by this client.
    /// </summary>
    public void PushIllegalFilename(string IllegalFilename)
    {
      send_PushIllegalFilename(IllegalFilename);
      recv_PushIllegalFilename();
    }

    public void send_PushIllegalFilename(string IllegalFilename)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushIllegalFilename", Thrift.Protocol.TMessageType.Call, seqid_));
      PushIllegalFilename_args args = new PushIllegalFilename_args();
      args.IllegalFilename = IllegalFilename;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushIllegalFilename()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushIllegalFilename_result result = new PushIllegalFilename_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the SpaceNotEnough field. A reply of type Exception is thrown back to
    /// the caller as a TApplicationException.
    /// </summary>
    public void PushSpaceNotEnough(string SpaceNotEnough)
    {
      send_PushSpaceNotEnough(SpaceNotEnough);
      recv_PushSpaceNotEnough();
    }

    public void send_PushSpaceNotEnough(string SpaceNotEnough)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushSpaceNotEnough", Thrift.Protocol.TMessageType.Call, seqid_));
      PushSpaceNotEnough_args args = new PushSpaceNotEnough_args();
      args.SpaceNotEnough = SpaceNotEnough;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushSpaceNotEnough()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushSpaceNotEnough_result result = new PushSpaceNotEnough_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the IllegalFileModified field and blocks until the matching reply
    /// arrives.
    /// </summary>
    public void PushIllegalFileModified(string IllegalFileModified)
    {
      send_PushIllegalFileModified(IllegalFileModified);
      recv_PushIllegalFileModified();
    }

    public void send_PushIllegalFileModified(string IllegalFileModified)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushIllegalFileModified", Thrift.Protocol.TMessageType.Call, seqid_));
      PushIllegalFileModified_args args = new PushIllegalFileModified_args();
      args.IllegalFileModified = IllegalFileModified;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushIllegalFileModified()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushIllegalFileModified_result result = new PushIllegalFileModified_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the IsLogout field. It is a separate operation from CSharpCallCppLogout
    /// further down, which takes no argument and returns a bool.
    /// </summary>
    public void PushIsLogout(string IsLogout)
    {
      send_PushIsLogout(IsLogout);
      recv_PushIsLogout();
    }

    public void send_PushIsLogout(string IsLogout)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushIsLogout", Thrift.Protocol.TMessageType.Call, seqid_));
      PushIsLogout_args args = new PushIsLogout_args();
      args.IsLogout = IsLogout;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushIsLogout()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushIsLogout_result result = new PushIsLogout_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the IsQuit field. The client stays usable afterwards; only Dispose
    /// releases the protocols.
    /// </summary>
    public void PushIsQuit(string IsQuit)
    {
      send_PushIsQuit(IsQuit);
      recv_PushIsQuit();
    }

    public void send_PushIsQuit(string IsQuit)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushIsQuit", Thrift.Protocol.TMessageType.Call, seqid_));
      PushIsQuit_args args = new PushIsQuit_args();
      args.IsQuit = IsQuit;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushIsQuit()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushIsQuit_result result = new PushIsQuit_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the SpaceReleased field and returns nothing.
    /// </summary>
    public void PushSpaceReleased(string SpaceReleased)
    {
      send_PushSpaceReleased(SpaceReleased);
      recv_PushSpaceReleased();
    }

    public void send_PushSpaceReleased(string SpaceReleased)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushSpaceReleased", Thrift.Protocol.TMessageType.Call, seqid_));
      PushSpaceReleased_args args = new PushSpaceReleased_args();
      args.SpaceReleased = SpaceReleased;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushSpaceReleased()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushSpaceReleased_result result = new PushSpaceReleased_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the IsLogin field, following the same send-then-receive order as every
    /// other operation.
    /// </summary>
    public void PushIsLogin(string IsLogin)
    {
      send_PushIsLogin(IsLogin);
      recv_PushIsLogin();
    }

    public void send_PushIsLogin(string IsLogin)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushIsLogin", Thrift.Protocol.TMessageType.Call, seqid_));
      PushIsLogin_args args = new PushIsLogin_args();
      args.IsLogin = IsLogin;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushIsLogin()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushIsLogin_result result = new PushIsLogin_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the IsSwitchOpen field. The open and closed cases are two separate
    /// operations, not one call with a flag.
    /// </summary>
    public void PushIsSwitchOpen(string IsSwitchOpen)
    {
      send_PushIsSwitchOpen(IsSwitchOpen);
      recv_PushIsSwitchOpen();
    }

    public void send_PushIsSwitchOpen(string IsSwitchOpen)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushIsSwitchOpen", Thrift.Protocol.TMessageType.Call, seqid_));
      PushIsSwitchOpen_args args = new PushIsSwitchOpen_args();
      args.IsSwitchOpen = IsSwitchOpen;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushIsSwitchOpen()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushIsSwitchOpen_result result = new PushIsSwitchOpen_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the IsSwitchClosed field. It waits for its own reply, so it cannot
    /// overlap a call to PushIsSwitchOpen on the same client.
    /// </summary>
    public void PushIsSwitchClosed(string IsSwitchClosed)
    {
      send_PushIsSwitchClosed(IsSwitchClosed);
      recv_PushIsSwitchClosed();
    }

    public void send_PushIsSwitchClosed(string IsSwitchClosed)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushIsSwitchClosed", Thrift.Protocol.TMessageType.Call, seqid_));
      PushIsSwitchClosed_args args = new PushIsSwitchClosed_args();
      args.IsSwitchClosed = IsSwitchClosed;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushIsSwitchClosed()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushIsSwitchClosed_result result = new PushIsSwitchClosed_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the SyncCompleted field. Compare CppCallCSharpSyncComplete, which sends
    /// a bool instead.
    /// </summary>
    public void PushSyncCompleted(string SyncCompleted)
    {
      send_PushSyncCompleted(SyncCompleted);
      recv_PushSyncCompleted();
    }

    public void send_PushSyncCompleted(string SyncCompleted)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushSyncCompleted", Thrift.Protocol.TMessageType.Call, seqid_));
      PushSyncCompleted_args args = new PushSyncCompleted_args();
      args.SyncCompleted = SyncCompleted;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushSyncCompleted()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushSyncCompleted_result result = new PushSyncCompleted_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// The parameter is Id, and it is written to the args field Id.
    /// </summary>
    public void PushMessage(string Id)
    {
      send_PushMessage(Id);
      recv_PushMessage();
    }

    public void send_PushMessage(string Id)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushMessage", Thrift.Protocol.TMessageType.Call, seqid_));
      PushMessage_args args = new PushMessage_args();
      args.Id = Id;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushMessage()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushMessage_result result = new PushMessage_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends the sync root string unchanged and returns once an empty reply is read.
    /// </summary>
    public void PushSyncRoot(string SyncRoot)
    {
      send_PushSyncRoot(SyncRoot);
      recv_PushSyncRoot();
    }

    public void send_PushSyncRoot(string SyncRoot)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushSyncRoot", Thrift.Protocol.TMessageType.Call, seqid_));
      PushSyncRoot_args args = new PushSyncRoot_args();
      args.SyncRoot = SyncRoot;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushSyncRoot()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushSyncRoot_result result = new PushSyncRoot_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the ModifiedSyncRoot field. PushModifiedRootSucceed is a separate call
    /// with its own reply.
    /// </summary>
    public void PushModifiedSyncRoot(string ModifiedSyncRoot)
    {
      send_PushModifiedSyncRoot(ModifiedSyncRoot);
      recv_PushModifiedSyncRoot();
    }

    public void send_PushModifiedSyncRoot(string ModifiedSyncRoot)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushModifiedSyncRoot", Thrift.Protocol.TMessageType.Call, seqid_));
      PushModifiedSyncRoot_args args = new PushModifiedSyncRoot_args();
      args.ModifiedSyncRoot = ModifiedSyncRoot;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushModifiedSyncRoot()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushModifiedSyncRoot_result result = new PushModifiedSyncRoot_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends one string in the ModifiedRootSucceed field and waits for the reply.
    /// </summary>
    public void PushModifiedRootSucceed(string ModifiedRootSucceed)
    {
      send_PushModifiedRootSucceed(ModifiedRootSucceed);
      recv_PushModifiedRootSucceed();
    }

    public void send_PushModifiedRootSucceed(string ModifiedRootSucceed)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushModifiedRootSucceed", Thrift.Protocol.TMessageType.Call, seqid_));
      PushModifiedRootSucceed_args args = new PushModifiedRootSucceed_args();
      args.ModifiedRootSucceed = ModifiedRootSucceed;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushModifiedRootSucceed()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushModifiedRootSucceed_result result = new PushModifiedRootSucceed_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// The argument is written to the PushInfo field. Like every void operation here, it still
    /// waits for and reads a reply before returning.
    /// </summary>
    public void MainToCloudSyncReserved(string pushInfo)
    {
      send_MainToCloudSyncReserved(pushInfo);
      recv_MainToCloudSyncReserved();
    }

    public void send_MainToCloudSyncReserved(string pushInfo)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("MainToCloudSyncReserved", Thrift.Protocol.TMessageType.Call, seqid_));
      MainToCloudSyncReserved_args args = new MainToCloudSyncReserved_args();
      args.PushInfo = pushInfo;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_MainToCloudSyncReserved()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      MainToCloudSyncReserved_result result = new MainToCloudSyncReserved_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Note the casing: the parameter pushcallback goes into the args field Pushcallback.
    /// </summary>
    public void CloudSyncToMainReserved(string pushcallback)
    {
      send_CloudSyncToMainReserved(pushcallback);
      recv_CloudSyncToMainReserved();
    }

    public void send_CloudSyncToMainReserved(string pushcallback)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("CloudSyncToMainReserved", Thrift.Protocol.TMessageType.Call, seqid_));
      CloudSyncToMainReserved_args args = new CloudSyncToMainReserved_args();
      args.Pushcallback = pushcallback;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_CloudSyncToMainReserved()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      CloudSyncToMainReserved_result result = new CloudSyncToMainReserved_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Returns the int carried in the reply. Any meaning of that number is set by the receiving
    /// side, not by this method.
    /// </summary>
    public int GetFileState(string filepath)
    {
      send_GetFileState(filepath);
      return recv_GetFileState();
    }

    public void send_GetFileState(string filepath)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("GetFileState", Thrift.Protocol.TMessageType.Call, seqid_));
      GetFileState_args args = new GetFileState_args();
      args.Filepath = filepath;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Reads the reply like the void operations do, then checks whether a value came back.
    /// </summary>
    public int recv_GetFileState()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      GetFileState_result result = new GetFileState_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      // The isset flag, not the number, decides whether a value came back, because 0 is a valid
      // result. For example, a reply whose success is 3 returns 3. A reply with no success field
      // falls through to the throw below.
      if (result.__isset.success) {
        return result.Success;
      }
      // The reply was well formed but carried no value. Raising MissingResult lets callers tell
      // this apart from a transport failure.
      throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "GetFileState failed: unknown result");
    }

    /// <summary>
    /// All paths travel in one string argument. The int result is returned as read, with no meaning
    /// given to it here.
    /// </summary>
    public int SendFilePaths(string filePaths)
    {
      send_SendFilePaths(filePaths);
      return recv_SendFilePaths();
    }

    public void send_SendFilePaths(string filePaths)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("SendFilePaths", Thrift.Protocol.TMessageType.Call, seqid_));
      SendFilePaths_args args = new SendFilePaths_args();
      args.FilePaths = filePaths;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Same checks as recv_GetFileState: an Exception reply is thrown, and a reply without a
    /// success value raises MissingResult.
    /// </summary>
    public int recv_SendFilePaths()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      SendFilePaths_result result = new SendFilePaths_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      if (result.__isset.success) {
        return result.Success;
      }
      throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "SendFilePaths failed: unknown result");
    }

    /// <summary>
    /// The argument is a bool, sent in the args field SyncStatue. The method returns nothing.
    /// </summary>
    public void CSharpCallCppSyncStatue(bool syncStatue)
    {
      send_CSharpCallCppSyncStatue(syncStatue);
      recv_CSharpCallCppSyncStatue();
    }

    public void send_CSharpCallCppSyncStatue(bool syncStatue)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("CSharpCallCppSyncStatue", Thrift.Protocol.TMessageType.Call, seqid_));
      CSharpCallCppSyncStatue_args args = new CSharpCallCppSyncStatue_args();
      args.SyncStatue = syncStatue;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_CSharpCallCppSyncStatue()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      CSharpCallCppSyncStatue_result result = new CSharpCallCppSyncStatue_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends a bool in the SyncComplete field. Both true and false are written the same way and
    /// each gets its own reply.
    /// </summary>
    public void CppCallCSharpSyncComplete(bool syncComplete)
    {
      send_CppCallCSharpSyncComplete(syncComplete);
      recv_CppCallCSharpSyncComplete();
    }

    public void send_CppCallCSharpSyncComplete(bool syncComplete)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("CppCallCSharpSyncComplete", Thrift.Protocol.TMessageType.Call, seqid_));
      CppCallCSharpSyncComplete_args args = new CppCallCSharpSyncComplete_args();
      args.SyncComplete = syncComplete;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_CppCallCSharpSyncComplete()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      CppCallCSharpSyncComplete_result result = new CppCallCSharpSyncComplete_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends a bool in the IsHasUploadTask field and returns once the empty reply is read.
    /// </summary>
    public void CppCallCSharpUploadTask(bool isHasUploadTask)
    {
      send_CppCallCSharpUploadTask(isHasUploadTask);
      recv_CppCallCSharpUploadTask();
    }

    public void send_CppCallCSharpUploadTask(bool isHasUploadTask)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("CppCallCSharpUploadTask", Thrift.Protocol.TMessageType.Call, seqid_));
      CppCallCSharpUploadTask_args args = new CppCallCSharpUploadTask_args();
      args.IsHasUploadTask = isHasUploadTask;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_CppCallCSharpUploadTask()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      CppCallCSharpUploadTask_result result = new CppCallCSharpUploadTask_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// The flag is written to an args field also named IsHasUploadTask, the same field name the
    /// upload operation uses.
    /// </summary>
    public void CppCallCSharpDownloadTask(bool isHasUploadTask)
    {
      send_CppCallCSharpDownloadTask(isHasUploadTask);
      recv_CppCallCSharpDownloadTask();
    }

    public void send_CppCallCSharpDownloadTask(bool isHasUploadTask)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("CppCallCSharpDownloadTask", Thrift.Protocol.TMessageType.Call, seqid_));
      CppCallCSharpDownloadTask_args args = new CppCallCSharpDownloadTask_args();
      args.IsHasUploadTask = isHasUploadTask;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_CppCallCSharpDownloadTask()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      CppCallCSharpDownloadTask_result result = new CppCallCSharpDownloadTask_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Takes no argument and returns the bool from the reply. false is a normal answer, not a
    /// failure.
    /// </summary>
    public bool CSharpCallCppLogout()
    {
      send_CSharpCallCppLogout();
      return recv_CSharpCallCppLogout();
    }

    /// <summary>
    /// Writes an args struct with no fields set. The call body is a struct even when there is
    /// nothing in it, and the receiver reads one.
    /// </summary>
    public void send_CSharpCallCppLogout()
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("CSharpCallCppLogout", Thrift.Protocol.TMessageType.Call, seqid_));
      CSharpCallCppLogout_args args = new CSharpCallCppLogout_args();
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Returns Success only when the reply marks it as set. A reply with no value throws
    /// MissingResult, and an Exception reply throws the TApplicationException it carried.
    /// </summary>
    public bool recv_CSharpCallCppLogout()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      CSharpCallCppLogout_result result = new CSharpCallCppLogout_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      if (result.__isset.success) {
        return result.Success;
      }
      throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "CSharpCallCppLogout failed: unknown result");
    }

    /// <summary>
    /// Sends the device token string unchanged and waits for an empty reply.
    /// </summary>
    public void PushDeviceToken(string deviceToken)
    {
      send_PushDeviceToken(deviceToken);
      recv_PushDeviceToken();
    }

    public void send_PushDeviceToken(string deviceToken)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushDeviceToken", Thrift.Protocol.TMessageType.Call, seqid_));
      PushDeviceToken_args args = new PushDeviceToken_args();
      args.DeviceToken = deviceToken;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushDeviceToken()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushDeviceToken_result result = new PushDeviceToken_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends a bool in the IsLogSwitchOn field. Each call sends one value, so calls must be
    /// repeated for each change.
    /// </summary>
    public void PushLogSwitch(bool isLogSwitchOn)
    {
      send_PushLogSwitch(isLogSwitchOn);
      recv_PushLogSwitch();
    }

    public void send_PushLogSwitch(bool isLogSwitchOn)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushLogSwitch", Thrift.Protocol.TMessageType.Call, seqid_));
      PushLogSwitch_args args = new PushLogSwitch_args();
      args.IsLogSwitchOn = isLogSwitchOn;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    public void recv_PushLogSwitch()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushLogSwitch_result result = new PushLogSwitch_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

    /// <summary>
    /// Sends the configuration text as one string, unparsed. It returns only after the reply has
    /// been read, like every operation in this client.
    /// </summary>
    public void PushOMChanged(string OMConfigData)
    {
      send_PushOMChanged(OMConfigData);
      recv_PushOMChanged();
    }

    public void send_PushOMChanged(string OMConfigData)
    {
      oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("PushOMChanged", Thrift.Protocol.TMessageType.Call, seqid_));
      PushOMChanged_args args = new PushOMChanged_args();
      args.OMConfigData = OMConfigData;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Reads the final reply of this operation. A normal reply leaves the stream at the next
    /// message boundary, so the client can make its next call at once.
    /// </summary>
    public void recv_PushOMChanged()
    {
      Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == Thrift.Protocol.TMessageType.Exception) {
        Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushOMChanged_result result = new PushOMChanged_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      return;
    }

}
}
