/*
 * Implements, with the Thrift library, both ends of a request/reply protocol between two
 * processes. Client writes a named Call message with an args struct, flushes it, then blocks
 * reading the matching result struct. Processor reads the message name, looks up its handler in a
 * table, decodes the args, runs the Iface implementation and writes back a Reply or an Exception
 * message. Each _args and _result class serializes itself by numeric field id, 1 and 2 for
 * arguments and 0 for a return value, and records in __isset which fields were assigned, so unset
 * fields stay off the wire. The two Transfer calls still wait for an empty result, so every call
 * is a full round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace IPC
{
  /// <summary>
  /// Thrift contract between the main program and the sync-disk (Drive) process; both sides serve it over loopback.
  /// </summary>
  public interface ISync
  {
    /// <summary>
    /// Context menu command from the Drive process.
    /// </summary>
    int ContextMenusCommand(int command, string message);
    /// <summary>
    /// Sync state of one file path.
    /// </summary>
    int GetFileState(string message);
    /// <summary>
    /// Asks the peer for one string value.
    /// </summary>
    string GetMessageCommand(int command, string message);
    /// <summary>
    /// Asks the peer for a list of strings.
    /// </summary>
    List<string> GetMessageListCommand(int command, string message);
    /// <summary>
    /// Asks the peer to keep or restart its listener.
    /// </summary>
    bool KeepServeListener(int command, bool status);
    /// <summary>
    /// Pushes a string to the peer.
    /// </summary>
    bool PushMessageCommand(int command, string message);
    /// <summary>
    /// Pushes a list of strings to the peer.
    /// </summary>
    bool PushMessageListCommand(int command, List<string> messageList);
    /// <summary>
    /// Pushes a status flag to the peer.
    /// </summary>
    bool PushStatusCommand(int command, bool status);
  }

  /// <summary>
  /// ISync plus the calls that carry no answer.
  /// </summary>
  public interface Iface : ISync
  {
    /// <summary>
    /// Hands a string to the peer without an answer.
    /// </summary>
    void TransferMessageCommand(int command, string message);
    /// <summary>
    /// Hands a status flag to the peer without an answer.
    /// </summary>
    void TransferStatusCommand(int command, bool status);
  }

  /// <summary>
  /// Synchronous client of the IPC service; one call at a time.
  /// </summary>
  public class Client : IDisposable, Iface
  {
    /// <summary>
    /// Protocol replies are read from. With the one-argument constructor it is the same object as
    /// oprot_.
    /// </summary>
    protected TProtocol iprot_;
    /// <summary>
    /// Protocol calls are written to. Each send_ method flushes its transport when the message is
    /// complete.
    /// </summary>
    protected TProtocol oprot_;
    /// <summary>
    /// Sequence id written into each call message header. The recv_ methods don't compare the
    /// reply's id with it.
    /// </summary>
    protected int seqid_;
    /// <summary>
    /// Makes Dispose act only on its first call.
    /// </summary>
    private bool _IsDisposed;

    /// <summary>
    /// Uses one protocol for both directions, as over a single duplex transport.
    /// </summary>
    public Client(TProtocol prot) : this(prot, prot) {}

    public Client(TProtocol iprot, TProtocol oprot)
    {
      iprot_ = iprot;
      oprot_ = oprot;
    }

    /// <summary>
    /// Disposes both protocols on the first call. Later calls change nothing.
    /// </summary>
    public void Dispose()
    {
      if (!_IsDisposed)
      {
        iprot_?.Dispose();
        oprot_?.Dispose();
      }
      _IsDisposed = true;
    }

    /// <summary>
    /// A blocking round trip: the whole call is written and flushed before the reply is read. One
    /// client must not be used from two threads at once, or their messages would interleave on the
    /// same stream.
    /// </summary>
    public int ContextMenusCommand(int command, string message)
    {
      send_ContextMenusCommand(command, message);
      return recv_ContextMenusCommand();
    }

    /// <summary>
    /// Writes the header (name, Call, seqid_), then Command as field 1 and Message as field 2. The
    /// flush makes the peer see the complete call before this side starts waiting.
    /// </summary>
    public void send_ContextMenusCommand(int command, string message)
    {
      oprot_.WriteMessageBegin(new TMessage("ContextMenusCommand", TMessageType.Call, seqid_));
      ContextMenusCommand_args args = new ContextMenusCommand_args();
      args.Command = command;
      args.Message = message;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Reads one reply message. An Exception message means the server couldn't run the call
    /// (unknown method or a handler error); it is read, the message is closed so the stream stays
    /// aligned, and then it is thrown to the caller.
    /// </summary>
    public int recv_ContextMenusCommand()
    {
      TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == TMessageType.Exception)
      {
        TApplicationException x = TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      ContextMenusCommand_result result = new ContextMenusCommand_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      // A reply without field 0 becomes MissingResult, for example when the result struct came
      // back empty.
      if (result.__isset.success)
      {
        return result.Success;
      }
      throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ContextMenusCommand failed: unknown result");
    }

    /// <summary>
    /// Round trip for a file path; the int result is whatever the peer's handler returns.
    /// </summary>
    public int GetFileState(string message)
    {
      send_GetFileState(message);
      return recv_GetFileState();
    }

    /// <summary>
    /// Only Message is sent, as field 1, since this call has no Command.
    /// </summary>
    public void send_GetFileState(string message)
    {
      oprot_.WriteMessageBegin(new TMessage("GetFileState", TMessageType.Call, seqid_));
      GetFileState_args args = new GetFileState_args();
      args.Message = message;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Same reading rules as recv_ContextMenusCommand: an exception message is rethrown, and a
    /// missing field 0 turns into MissingResult.
    /// </summary>
    public int recv_GetFileState()
    {
      TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == TMessageType.Exception)
      {
        TApplicationException x = TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      GetFileState_result result = new GetFileState_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      if (result.__isset.success)
      {
        return result.Success;
      }
      throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetFileState failed: unknown result");
    }

    /// <summary>
    /// Returns the peer's string; a null returned on the peer side surfaces here as a MissingResult
    /// exception.
    /// </summary>
    public string GetMessageCommand(int command, string message)
    {
      send_GetMessageCommand(command, message);
      return recv_GetMessageCommand();
    }

    /// <summary>
    /// Command goes as field 1 and Message as field 2; a null Message is left out by the args
    /// Write.
    /// </summary>
    public void send_GetMessageCommand(int command, string message)
    {
      oprot_.WriteMessageBegin(new TMessage("GetMessageCommand", TMessageType.Call, seqid_));
      GetMessageCommand_args args = new GetMessageCommand_args();
      args.Command = command;
      args.Message = message;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Reads the string reply. GetMessageCommand_result.Write skips a null Success, so when the
    /// peer's handler returns null, field 0 is absent and the check below throws instead of
    /// returning null.
    /// </summary>
    public string recv_GetMessageCommand()
    {
      TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == TMessageType.Exception)
      {
        TApplicationException x = TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      GetMessageCommand_result result = new GetMessageCommand_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      if (result.__isset.success)
      {
        return result.Success;
      }
      throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetMessageCommand failed: unknown result");
    }

    /// <summary>
    /// Returns the peer's list. An empty list arrives as an empty list, while a null one causes
    /// MissingResult.
    /// </summary>
    public List<string> GetMessageListCommand(int command, string message)
    {
      send_GetMessageListCommand(command, message);
      return recv_GetMessageListCommand();
    }

    /// <summary>
    /// The request carries the same two fields as GetMessageCommand; only the reply type differs.
    /// </summary>
    public void send_GetMessageListCommand(int command, string message)
    {
      oprot_.WriteMessageBegin(new TMessage("GetMessageListCommand", TMessageType.Call, seqid_));
      GetMessageListCommand_args args = new GetMessageListCommand_args();
      args.Command = command;
      args.Message = message;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Reads a list reply. The result's Read builds a new list from the element count in the list
    /// header.
    /// </summary>
    public List<string> recv_GetMessageListCommand()
    {
      TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == TMessageType.Exception)
      {
        TApplicationException x = TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      GetMessageListCommand_result result = new GetMessageListCommand_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      if (result.__isset.success)
      {
        return result.Success;
      }
      throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetMessageListCommand failed: unknown result");
    }

    /// <summary>
    /// Round trip carrying a flag; the peer's bool answer is returned.
    /// </summary>
    public bool KeepServeListener(int command, bool status)
    {
      send_KeepServeListener(command, status);
      return recv_KeepServeListener();
    }

    /// <summary>
    /// Status is written whenever it was set, false included, because a bool has no null case to
    /// skip.
    /// </summary>
    public void send_KeepServeListener(int command, bool status)
    {
      oprot_.WriteMessageBegin(new TMessage("KeepServeListener", TMessageType.Call, seqid_));
      KeepServeListener_args args = new KeepServeListener_args();
      args.Command = command;
      args.Status = status;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// A missing field 0 is the only way the bool reply fails besides an exception message. A reply
    /// of false is returned normally.
    /// </summary>
    public bool recv_KeepServeListener()
    {
      TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == TMessageType.Exception)
      {
        TApplicationException x = TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      KeepServeListener_result result = new KeepServeListener_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      if (result.__isset.success)
      {
        return result.Success;
      }
      throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "KeepServeListener failed: unknown result");
    }

    /// <summary>
    /// Round trip pushing one string; the bool answer comes from the peer's handler.
    /// </summary>
    public bool PushMessageCommand(int command, string message)
    {
      send_PushMessageCommand(command, message);
      return recv_PushMessageCommand();
    }

    /// <summary>
    /// Writes the push as a Call message like every other method. The peer answers it through the
    /// same Reply path.
    /// </summary>
    public void send_PushMessageCommand(int command, string message)
    {
      oprot_.WriteMessageBegin(new TMessage("PushMessageCommand", TMessageType.Call, seqid_));
      PushMessageCommand_args args = new PushMessageCommand_args();
      args.Command = command;
      args.Message = message;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Rethrows an exception message or reports MissingResult; otherwise returns the peer's bool.
    /// </summary>
    public bool recv_PushMessageCommand()
    {
      TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == TMessageType.Exception)
      {
        TApplicationException x = TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushMessageCommand_result result = new PushMessageCommand_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      if (result.__isset.success)
      {
        return result.Success;
      }
      throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PushMessageCommand failed: unknown result");
    }

    /// <summary>
    /// Round trip pushing a list of strings.
    /// </summary>
    public bool PushMessageListCommand(int command, List<string> messageList)
    {
      send_PushMessageListCommand(command, messageList);
      return recv_PushMessageListCommand();
    }

    /// <summary>
    /// The list goes as field 2. A null list is left out by the args Write, so the peer's handler
    /// receives null.
    /// </summary>
    public void send_PushMessageListCommand(int command, List<string> messageList)
    {
      oprot_.WriteMessageBegin(new TMessage("PushMessageListCommand", TMessageType.Call, seqid_));
      PushMessageListCommand_args args = new PushMessageListCommand_args();
      args.Command = command;
      args.MessageList = messageList;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Reads the bool reply to a list push, with the same exception and missing-result rules.
    /// </summary>
    public bool recv_PushMessageListCommand()
    {
      TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == TMessageType.Exception)
      {
        TApplicationException x = TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushMessageListCommand_result result = new PushMessageListCommand_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      if (result.__isset.success)
      {
        return result.Success;
      }
      throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PushMessageListCommand failed: unknown result");
    }

    /// <summary>
    /// Round trip pushing a command number and a flag.
    /// </summary>
    public bool PushStatusCommand(int command, bool status)
    {
      send_PushStatusCommand(command, status);
      return recv_PushStatusCommand();
    }

    /// <summary>
    /// Both fields are value types, so each is written whenever it was assigned, which always
    /// happens here.
    /// </summary>
    public void send_PushStatusCommand(int command, bool status)
    {
      oprot_.WriteMessageBegin(new TMessage("PushStatusCommand", TMessageType.Call, seqid_));
      PushStatusCommand_args args = new PushStatusCommand_args();
      args.Command = command;
      args.Status = status;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Reads the bool reply to a status push.
    /// </summary>
    public bool recv_PushStatusCommand()
    {
      TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == TMessageType.Exception)
      {
        TApplicationException x = TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      PushStatusCommand_result result = new PushStatusCommand_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
      if (result.__isset.success)
      {
        return result.Success;
      }
      throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PushStatusCommand failed: unknown result");
    }

    /// <summary>
    /// Returns nothing but still waits for the peer's empty reply, so it blocks until the handler
    /// has finished.
    /// </summary>
    public void TransferMessageCommand(int command, string message)
    {
      send_TransferMessageCommand(command, message);
      recv_TransferMessageCommand();
    }

    /// <summary>
    /// Encoded exactly like PushMessageCommand's request; only the message name and the empty reply
    /// differ.
    /// </summary>
    public void send_TransferMessageCommand(int command, string message)
    {
      oprot_.WriteMessageBegin(new TMessage("TransferMessageCommand", TMessageType.Call, seqid_));
      TransferMessageCommand_args args = new TransferMessageCommand_args();
      args.Command = command;
      args.Message = message;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// An exception message is still rethrown. The result struct has no fields to check, so there
    /// is no MissingResult case.
    /// </summary>
    public void recv_TransferMessageCommand()
    {
      TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == TMessageType.Exception)
      {
        TApplicationException x = TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      // Reading the empty struct consumes the reply, including any fields the peer sent, so the
      // stream is ready for the next call.
      TransferMessageCommand_result result = new TransferMessageCommand_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
    }

    /// <summary>
    /// Waits for the peer's empty reply just like TransferMessageCommand.
    /// </summary>
    public void TransferStatusCommand(int command, bool status)
    {
      send_TransferStatusCommand(command, status);
      recv_TransferStatusCommand();
    }

    /// <summary>
    /// Command is field 1 and Status field 2, the same layout as PushStatusCommand.
    /// </summary>
    public void send_TransferStatusCommand(int command, bool status)
    {
      oprot_.WriteMessageBegin(new TMessage("TransferStatusCommand", TMessageType.Call, seqid_));
      TransferStatusCommand_args args = new TransferStatusCommand_args();
      args.Command = command;
      args.Status = status;
      args.Write(oprot_);
      oprot_.WriteMessageEnd();
      oprot_.Transport.Flush();
    }

    /// <summary>
    /// Reads the empty reply. Only an exception message can make this throw.
    /// </summary>
    public void recv_TransferStatusCommand()
    {
      TMessage msg = iprot_.ReadMessageBegin();
      if (msg.Type == TMessageType.Exception)
      {
        TApplicationException x = TApplicationException.Read(iprot_);
        iprot_.ReadMessageEnd();
        throw x;
      }
      // The empty result is read only to consume the message body.
      TransferStatusCommand_result result = new TransferStatusCommand_result();
      result.Read(iprot_);
      iprot_.ReadMessageEnd();
    }
  }

  /// <summary>
  /// Serves the IPC service: reads each call, runs it on the handler and writes the reply.
  /// </summary>
  public class Processor : TProcessor
  {
    /// <summary>
    /// Shape of every handler: it decodes the args from iprot and writes the reply, stamped with
    /// the caller's seqid, to oprot.
    /// </summary>
    protected delegate void ProcessFunction(int seqid, TProtocol iprot, TProtocol oprot);
    /// <summary>
    /// Implementation the decoded calls are dispatched to.
    /// </summary>
    private Iface iface_;
    /// <summary>
    /// Maps the method name in each incoming header to its handler. Lookups are exact and
    /// case-sensitive, so the names must match the strings Client writes.
    /// </summary>
    protected Dictionary<string, ProcessFunction> processMap_ = new Dictionary<string, ProcessFunction>();

    /// <summary>
    /// Registers all ten methods. Any other name gets an UnknownMethod exception reply from
    /// Process.
    /// </summary>
    public Processor(Iface iface)
    {
      iface_ = iface;
      processMap_["ContextMenusCommand"] = ContextMenusCommand_Process;
      processMap_["GetFileState"] = GetFileState_Process;
      processMap_["GetMessageCommand"] = GetMessageCommand_Process;
      processMap_["GetMessageListCommand"] = GetMessageListCommand_Process;
      processMap_["KeepServeListener"] = KeepServeListener_Process;
      processMap_["PushMessageCommand"] = PushMessageCommand_Process;
      processMap_["PushMessageListCommand"] = PushMessageListCommand_Process;
      processMap_["PushStatusCommand"] = PushStatusCommand_Process;
      processMap_["TransferMessageCommand"] = TransferMessageCommand_Process;
      processMap_["TransferStatusCommand"] = TransferStatusCommand_Process;
    }

    /// <summary>
    /// Handles exactly one incoming message per call. Returns false only on IOException; an unknown
    /// method still returns true once its exception reply is sent.
    /// </summary>
    public bool Process(TProtocol iprot, TProtocol oprot)
    {
      try
      {
        TMessage msg = iprot.ReadMessageBegin();
        ProcessFunction fn;
        processMap_.TryGetValue(msg.Name, out fn);
        if (fn == null)
        {
          // The unread args struct is skipped so the input stream lines up with the next message.
          TProtocolUtil.Skip(iprot, TType.Struct);
          iprot.ReadMessageEnd();
          TApplicationException x = new TApplicationException (TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'");
          // The exception reply reuses the caller's name and sequence id, and the client's recv_
          // method rethrows it.
          oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
          x.Write(oprot);
          oprot.WriteMessageEnd();
          oprot.Transport.Flush();
          return true;
        }
        // The handler reads the args itself and writes the reply.
        fn(msg.SeqID, iprot, oprot);
      }
      catch (IOException)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Shared reply path for every handler. A handler exception is printed to standard error and
    /// answered with an InternalError exception message, which the client rethrows. A transport
    /// error is rethrown without any reply.
    /// </summary>
    private void Reply(string name, int seqid, TProtocol oprot, TBase result, Action call)
    {
      try
      {
        // The Reply header is written only after call() returns, so a failing handler never leaves
        // a partial reply ahead of the exception message.
        call();
        oprot.WriteMessageBegin(new TMessage(name, TMessageType.Reply, seqid));
        result.Write(oprot);
      }
      catch (TTransportException)
      {
        throw;
      }
      catch (Exception ex)
      {
        Console.Error.WriteLine("Error occurred in processor:");
        Console.Error.WriteLine(ex.ToString());
        TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
        oprot.WriteMessageBegin(new TMessage(name, TMessageType.Exception, seqid));
        x.Write(oprot);
      }
      // Both the reply branch and the exception branch end the message and flush here.
      oprot.WriteMessageEnd();
      oprot.Transport.Flush();
    }

    /// <summary>
    /// Args are read and the incoming message closed before the handler runs, so the input is fully
    /// consumed even if the handler throws.
    /// </summary>
    public void ContextMenusCommand_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      ContextMenusCommand_args args = new ContextMenusCommand_args();
      // A call without field 1 leaves Command at 0, and the handler receives 0.
      args.Read(iprot);
      iprot.ReadMessageEnd();
      ContextMenusCommand_result result = new ContextMenusCommand_result();
      // Assigning Success sets __isset.success, which is what makes the result's Write emit field
      // 0.
      Reply("ContextMenusCommand", seqid, oprot, result, () => result.Success = iface_.ContextMenusCommand(args.Command, args.Message));
    }

    /// <summary>
    /// Decodes the path message and answers with the handler's int.
    /// </summary>
    public void GetFileState_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      GetFileState_args args = new GetFileState_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      GetFileState_result result = new GetFileState_result();
      // If the handler throws, Success stays unset and Reply sends an exception message instead of
      // this result.
      Reply("GetFileState", seqid, oprot, result, () => result.Success = iface_.GetFileState(args.Message));
    }

    /// <summary>
    /// Decodes Command and Message and answers with the handler's string.
    /// </summary>
    public void GetMessageCommand_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      GetMessageCommand_args args = new GetMessageCommand_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      GetMessageCommand_result result = new GetMessageCommand_result();
      // A null from the handler still marks Success as set, but the result's Write skips null
      // strings, so the client receives no field 0.
      Reply("GetMessageCommand", seqid, oprot, result, () => result.Success = iface_.GetMessageCommand(args.Command, args.Message));
    }

    /// <summary>
    /// Decodes the request and answers with the handler's list.
    /// </summary>
    public void GetMessageListCommand_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      GetMessageListCommand_args args = new GetMessageListCommand_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      GetMessageListCommand_result result = new GetMessageListCommand_result();
      // As with strings, a null list is not written, and the client sees a missing result.
      Reply("GetMessageListCommand", seqid, oprot, result, () => result.Success = iface_.GetMessageListCommand(args.Command, args.Message));
    }

    /// <summary>
    /// Decodes Command and Status and answers with the handler's bool.
    /// </summary>
    public void KeepServeListener_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      KeepServeListener_args args = new KeepServeListener_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      KeepServeListener_result result = new KeepServeListener_result();
      // A bool result is always written once assigned, false included.
      Reply("KeepServeListener", seqid, oprot, result, () => result.Success = iface_.KeepServeListener(args.Command, args.Status));
    }

    /// <summary>
    /// Decodes a pushed string and answers with the handler's bool.
    /// </summary>
    public void PushMessageCommand_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushMessageCommand_args args = new PushMessageCommand_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushMessageCommand_result result = new PushMessageCommand_result();
      // Same flow as GetMessageCommand_Process; only the handler and the result type differ.
      Reply("PushMessageCommand", seqid, oprot, result, () => result.Success = iface_.PushMessageCommand(args.Command, args.Message));
    }

    /// <summary>
    /// Decodes a pushed list and answers with the handler's bool.
    /// </summary>
    public void PushMessageListCommand_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushMessageListCommand_args args = new PushMessageListCommand_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushMessageListCommand_result result = new PushMessageListCommand_result();
      // If field 2 was absent or had the wrong type, args.MessageList is null when the handler
      // runs.
      Reply("PushMessageListCommand", seqid, oprot, result, () => result.Success = iface_.PushMessageListCommand(args.Command, args.MessageList));
    }

    /// <summary>
    /// Decodes a pushed flag and answers with the handler's bool.
    /// </summary>
    public void PushStatusCommand_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      PushStatusCommand_args args = new PushStatusCommand_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      PushStatusCommand_result result = new PushStatusCommand_result();
      // Status is false when field 2 was missing from the call.
      Reply("PushStatusCommand", seqid, oprot, result, () => result.Success = iface_.PushStatusCommand(args.Command, args.Status));
    }

    /// <summary>
    /// Runs a call that returns nothing and answers with an empty result.
    /// </summary>
    public void TransferMessageCommand_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      TransferMessageCommand_args args = new TransferMessageCommand_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      TransferMessageCommand_result result = new TransferMessageCommand_result();
      // Nothing is assigned on the result, so an empty struct goes back. The client's recv_ waits
      // for exactly this.
      Reply("TransferMessageCommand", seqid, oprot, result, () => iface_.TransferMessageCommand(args.Command, args.Message));
    }

    /// <summary>
    /// Same as TransferMessageCommand_Process, with a flag instead of a string.
    /// </summary>
    public void TransferStatusCommand_Process(int seqid, TProtocol iprot, TProtocol oprot)
    {
      TransferStatusCommand_args args = new TransferStatusCommand_args();
      args.Read(iprot);
      iprot.ReadMessageEnd();
      TransferStatusCommand_result result = new TransferStatusCommand_result();
      // The empty reply is sent only after the handler returns, so the caller stays blocked for
      // the handler's whole run.
      Reply("TransferStatusCommand", seqid, oprot, result, () => iface_.TransferStatusCommand(args.Command, args.Status));
    }
  }

  /// <summary>
  /// Arguments of ContextMenusCommand.
  /// </summary>
  [Serializable]
  public class ContextMenusCommand_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Backing field for Command; it defaults to 0 when the field never arrives.
    /// </summary>
    private int _Command;
    /// <summary>
    /// Backing field for Message; null until a value is read or assigned.
    /// </summary>
    private string _Message;

    /// <summary>
    /// Records which fields were assigned. Write emits only those, and Read sets them as fields
    /// arrive, so a Command of 0 sent on purpose can be told apart from one never sent.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Command;
      public bool Message;
    }

    /// <summary>
    /// The setter marks the field as present. Leaving it unassigned keeps it off the wire.
    /// </summary>
    public int Command
    {
      get
      {
        return _Command;
      }
      set
      {
        __isset.Command = true;
        this._Command = value;
      }
    }

    /// <summary>
    /// Assigning null still marks the field as set, but Write leaves a null Message out.
    /// </summary>
    public string Message
    {
      get
      {
        return _Message;
      }
      set
      {
        __isset.Message = true;
        this._Message = value;
      }
    }

    /// <summary>
    /// Reads fields until the Stop marker. Field 1 is accepted only as I32 and field 2 only as
    /// String. A wrong type or an unknown id is skipped, which keeps the stream in step without
    /// raising an error.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      // The protocol counts nesting depth and refuses data nested too deeply. The finally keeps
      // the count balanced even when reading throws.
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            case 1:
              // If field 1 arrives with another type, for example a string, it is skipped and
              // Command stays 0 and unset.
              if (field.Type == TType.I32)
              {
                Command = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String)
              {
                Message = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Ids other than 1 and 2 are skipped, so extra fields from the peer are ignored.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes Command as field 1 if it was set, and Message as field 2 if it was set and not null,
    /// then the Stop marker that ends the struct.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("ContextMenusCommand_args");
        oprot.WriteStructBegin(struc);
        // One TField object is reused for every field; only its name, type and id change.
        TField field = new TField();
        if (__isset.Command) {
          field.Name = "Command";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Command);
          oprot.WriteFieldEnd();
        }
        // A null Message is left out even when marked as set. The reader then sees Message as null
        // with __isset.Message false.
        if (Message != null && __isset.Message) {
          field.Name = "Message";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Message);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Debug text. For example, Command 3 and Message "abc" give "ContextMenusCommand_args(Command:
    /// 3, Message: abc)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ContextMenusCommand_args(");
      __sb.Append("Command: ");
      __sb.Append(Command);
      __sb.Append(", Message: ");
      __sb.Append(Message);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of ContextMenusCommand; Success holds the returned int.
  /// </summary>
  [Serializable]
  public class ContextMenusCommand_result : TBase, TAbstractBase
  {
    /// <summary>
    /// Backing field for the returned int.
    /// </summary>
    private int _Success;

    /// <summary>
    /// success turns true only when a value was assigned or read. Client checks it to tell a real 0
    /// from a reply without a value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool success;
    }

    /// <summary>
    /// The setter marks success, so assigning a value is what makes Write send field 0.
    /// </summary>
    public int Success
    {
      get
      {
        return _Success;
      }
      set
      {
        __isset.success = true;
        this._Success = value;
      }
    }

    /// <summary>
    /// The return value travels as field 0 of type I32. Anything else is skipped, which leaves
    /// success false and makes the client report a missing result.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Field id 0 is reserved for a return value, while arguments start at 1.
            case 0:
              if (field.Type == TType.I32)
              {
                Success = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Field 0 is written only when Success was assigned, which Reply does once the handler
    /// returns.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("ContextMenusCommand_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.success) {
          field.Name = "Success";
          field.Type = TType.I32;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Success);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "ContextMenusCommand_result(Success: 0)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ContextMenusCommand_result(");
      __sb.Append("Success: ");
      __sb.Append(Success);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of GetFileState.
  /// </summary>
  [Serializable]
  public class GetFileState_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The file path sent by the caller; null until read or assigned.
    /// </summary>
    private string _Message;

    /// <summary>
    /// A single flag, because this call carries no Command field.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Message;
    }

    /// <summary>
    /// The setter marks the field even for null; Write still leaves out a null path.
    /// </summary>
    public string Message
    {
      get
      {
        return _Message;
      }
      set
      {
        __isset.Message = true;
        this._Message = value;
      }
    }

    /// <summary>
    /// Only field 1 of type String is read. A Command-style field 1 sent as I32 would be skipped.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Field 1 here is Message, not Command as in the two-argument calls.
            case 1:
              if (field.Type == TType.String)
              {
                Message = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes the path as field 1 when set and not null, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("GetFileState_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // With a null path the struct holds only the Stop marker, and the handler receives null.
        if (Message != null && __isset.Message) {
          field.Name = "Message";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Message);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "GetFileState_args(Message: C:\a.txt)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetFileState_args(");
      __sb.Append("Message: ");
      __sb.Append(Message);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of GetFileState; Success holds the returned int.
  /// </summary>
  [Serializable]
  public class GetFileState_result : TBase, TAbstractBase
  {
    /// <summary>
    /// Backing field for the state number returned by the handler.
    /// </summary>
    private int _Success;

    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool success;
    }

    /// <summary>
    /// The setter marks success so Write includes field 0.
    /// </summary>
    public int Success
    {
      get
      {
        return _Success;
      }
      set
      {
        __isset.success = true;
        this._Success = value;
      }
    }

    /// <summary>
    /// Accepts field 0 only as I32; anything else is skipped and success stays false.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // A reply whose field 0 has another type is treated like a reply with no field 0 at
            // all.
            case 0:
              if (field.Type == TType.I32)
              {
                Success = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Sends the state as field 0 once assigned, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("GetFileState_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.success) {
          field.Name = "Success";
          field.Type = TType.I32;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Success);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "GetFileState_result(Success: 2)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetFileState_result(");
      __sb.Append("Success: ");
      __sb.Append(Success);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of GetMessageCommand.
  /// </summary>
  [Serializable]
  public class GetMessageCommand_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Command number, field 1 on the wire.
    /// </summary>
    private int _Command;
    /// <summary>
    /// Message string, field 2 on the wire.
    /// </summary>
    private string _Message;

    /// <summary>
    /// One flag per field, set by the property setters.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Command;
      public bool Message;
    }

    /// <summary>
    /// The setter marks Command, so even 0 is sent once assigned.
    /// </summary>
    public int Command
    {
      get
      {
        return _Command;
      }
      set
      {
        __isset.Command = true;
        this._Command = value;
      }
    }

    /// <summary>
    /// The setter marks Message; a null value is still left out when writing.
    /// </summary>
    public string Message
    {
      get
      {
        return _Message;
      }
      set
      {
        __isset.Message = true;
        this._Message = value;
      }
    }

    /// <summary>
    /// Decodes Command from field 1 (I32) and Message from field 2 (String); any other field is
    /// skipped.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // A wrong type on field 1 leaves Command at 0 with its flag false.
            case 1:
              if (field.Type == TType.I32)
              {
                Command = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // A wrong type on field 2 leaves Message null.
            case 2:
              if (field.Type == TType.String)
              {
                Message = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Command is written when set and Message when set and not null, each under its fixed id.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("GetMessageCommand_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Command) {
          field.Name = "Command";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Command);
          oprot.WriteFieldEnd();
        }
        // A null Message produces a struct with only field 1 and the Stop marker.
        if (Message != null && __isset.Message) {
          field.Name = "Message";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Message);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "GetMessageCommand_args(Command: 5, Message: )" when Message is empty or null.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetMessageCommand_args(");
      __sb.Append("Command: ");
      __sb.Append(Command);
      __sb.Append(", Message: ");
      __sb.Append(Message);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of GetMessageCommand; Success holds the returned string.
  /// </summary>
  [Serializable]
  public class GetMessageCommand_result : TBase, TAbstractBase
  {
    /// <summary>
    /// The returned string; null when field 0 never arrived.
    /// </summary>
    private string _Success;

    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool success;
    }

    /// <summary>
    /// Assigning null marks success yet sends nothing, because Write also requires a non-null
    /// value.
    /// </summary>
    public string Success
    {
      get
      {
        return _Success;
      }
      set
      {
        __isset.success = true;
        this._Success = value;
      }
    }

    /// <summary>
    /// Reads field 0 as a String. With no such field, success stays false and the client throws
    /// MissingResult.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Only a String-typed field 0 counts as the answer.
            case 0:
              if (field.Type == TType.String)
              {
                Success = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes the answer as field 0 only when it is set and not null.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("GetMessageCommand_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // This null check is why a null answer on one side becomes a missing-result error on the
        // other.
        if (Success != null && __isset.success) {
          field.Name = "Success";
          field.Type = TType.String;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Success);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "GetMessageCommand_result(Success: ok)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetMessageCommand_result(");
      __sb.Append("Success: ");
      __sb.Append(Success);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of GetMessageListCommand.
  /// </summary>
  [Serializable]
  public class GetMessageListCommand_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Command number, field 1.
    /// </summary>
    private int _Command;
    /// <summary>
    /// Message string, field 2.
    /// </summary>
    private string _Message;

    /// <summary>
    /// Flags mirror the two fields, as in GetMessageCommand_args.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Command;
      public bool Message;
    }

    /// <summary>
    /// The setter marks Command as present.
    /// </summary>
    public int Command
    {
      get
      {
        return _Command;
      }
      set
      {
        __isset.Command = true;
        this._Command = value;
      }
    }

    /// <summary>
    /// The setter marks Message as present, including for null.
    /// </summary>
    public string Message
    {
      get
      {
        return _Message;
      }
      set
      {
        __isset.Message = true;
        this._Message = value;
      }
    }

    /// <summary>
    /// Same field layout as GetMessageCommand_args: I32 at id 1 and String at id 2, with everything
    /// else skipped.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Field 1 with another type is skipped, so Command stays 0.
            case 1:
              if (field.Type == TType.I32)
              {
                Command = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Field 2 with another type is skipped, so Message stays null.
            case 2:
              if (field.Type == TType.String)
              {
                Message = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes the set fields in id order, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("GetMessageListCommand_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Command) {
          field.Name = "Command";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Command);
          oprot.WriteFieldEnd();
        }
        // Leaves a null Message out, so the handler on the other side sees null.
        if (Message != null && __isset.Message) {
          field.Name = "Message";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Message);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "GetMessageListCommand_args(Command: 1, Message: x)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetMessageListCommand_args(");
      __sb.Append("Command: ");
      __sb.Append(Command);
      __sb.Append(", Message: ");
      __sb.Append(Message);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of GetMessageListCommand; Success holds the returned List<string>.
  /// </summary>
  [Serializable]
  public class GetMessageListCommand_result : TBase, TAbstractBase
  {
    /// <summary>
    /// The returned list of strings; null until a value is read or assigned.
    /// </summary>
    private List<string> _Success;

    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool success;
    }

    /// <summary>
    /// The setter marks success even for a null list, but Write sends a null list as no field.
    /// </summary>
    public List<string> Success
    {
      get
      {
        return _Success;
      }
      set
      {
        __isset.success = true;
        this._Success = value;
      }
    }

    /// <summary>
    /// Reads field 0 as a list of strings. Any other type is skipped, which leaves success false.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            case 0:
              // Only a List-typed field 0 is read as the answer.
              if (field.Type == TType.List)
              {
                {
                  // Each Read makes a new list, so earlier contents are never kept.
                  Success = new List<string>();
                  // The list header gives the element count. A count of 3 reads exactly three
                  // strings, and a count of 0 gives an empty list rather than null.
                  TList _list = iprot.ReadListBegin();
                  for (int _i = 0; _i < _list.Count; ++_i)
                  {
                    Success.Add(iprot.ReadString());
                  }
                  iprot.ReadListEnd();
                }
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes the list as field 0 when it is set and not null, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("GetMessageListCommand_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // A null list is left out entirely, while an empty one is written with a header count of
        // 0.
        if (Success != null && __isset.success) {
          field.Name = "Success";
          field.Type = TType.List;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          // The header carries the element type and the count the reader loops over, so it must
          // equal the number of strings written after it.
          oprot.WriteListBegin(new TList(TType.String, Success.Count));
          foreach (string _iter in Success)
          {
            oprot.WriteString(_iter);
          }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Appends the list object itself through its ToString.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetMessageListCommand_result(");
      __sb.Append("Success: ");
      __sb.Append(Success);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of KeepServeListener.
  /// </summary>
  [Serializable]
  public class KeepServeListener_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Command number, field 1.
    /// </summary>
    private int _Command;
    /// <summary>
    /// Flag value, field 2; false until read or assigned.
    /// </summary>
    private bool _Status;

    /// <summary>
    /// Tracks which of the two value fields were assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Command;
      public bool Status;
    }

    /// <summary>
    /// The setter marks Command as present.
    /// </summary>
    public int Command
    {
      get
      {
        return _Command;
      }
      set
      {
        __isset.Command = true;
        this._Command = value;
      }
    }

    /// <summary>
    /// The setter marks Status, so false is sent once assigned.
    /// </summary>
    public bool Status
    {
      get
      {
        return _Status;
      }
      set
      {
        __isset.Status = true;
        this._Status = value;
      }
    }

    /// <summary>
    /// Decodes Command (I32, id 1) and Status (Bool, id 2); other fields are skipped.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.I32)
              {
                Command = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              // A Status sent with another type is skipped and reads as false.
              if (field.Type == TType.Bool)
              {
                Status = iprot.ReadBool();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Both fields are value types, so each is written whenever its flag is set.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("KeepServeListener_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Command) {
          field.Name = "Command";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Command);
          oprot.WriteFieldEnd();
        }
        // No null check is needed for a bool; an assigned false is still written.
        if (__isset.Status) {
          field.Name = "Status";
          field.Type = TType.Bool;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Status);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "KeepServeListener_args(Command: 1, Status: True)", since bool prints as True
    /// or False.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("KeepServeListener_args(");
      __sb.Append("Command: ");
      __sb.Append(Command);
      __sb.Append(", Status: ");
      __sb.Append(Status);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of KeepServeListener; Success holds the returned bool.
  /// </summary>
  [Serializable]
  public class KeepServeListener_result : TBase, TAbstractBase
  {
    /// <summary>
    /// Backing field for the bool answer.
    /// </summary>
    private bool _Success;

    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool success;
    }

    /// <summary>
    /// The setter marks success, so an answer of false is still sent.
    /// </summary>
    public bool Success
    {
      get
      {
        return _Success;
      }
      set
      {
        __isset.success = true;
        this._Success = value;
      }
    }

    /// <summary>
    /// Reads field 0 as Bool. Without it, success stays false and the client throws MissingResult
    /// instead of returning false.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Only a Bool-typed field 0 counts as the answer.
            case 0:
              if (field.Type == TType.Bool)
              {
                Success = iprot.ReadBool();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes field 0 once the answer was assigned, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("KeepServeListener_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // When the flag is unset, the struct holds just the Stop marker.
        if (__isset.success) {
          field.Name = "Success";
          field.Type = TType.Bool;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Success);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "KeepServeListener_result(Success: False)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("KeepServeListener_result(");
      __sb.Append("Success: ");
      __sb.Append(Success);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushMessageCommand.
  /// </summary>
  [Serializable]
  public class PushMessageCommand_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Command number, field 1.
    /// </summary>
    private int _Command;
    private string _Message;

    /// <summary>
    /// One flag per field, set by the property setters.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Command;
      public bool Message;
    }

    /// <summary>
    /// The setter marks Command as present.
    /// </summary>
    public int Command
    {
      get
      {
        return _Command;
      }
      set
      {
        __isset.Command = true;
        this._Command = value;
      }
    }

    /// <summary>
    /// The setter marks Message as present; a null value is still skipped on write.
    /// </summary>
    public string Message
    {
      get
      {
        return _Message;
      }
      set
      {
        __isset.Message = true;
        this._Message = value;
      }
    }

    /// <summary>
    /// Decodes I32 at id 1 and String at id 2, skipping anything else.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Field 1 with a wrong type leaves Command at 0.
            case 1:
              if (field.Type == TType.I32)
              {
                Command = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Field 2 with a wrong type leaves Message null.
            case 2:
              if (field.Type == TType.String)
              {
                Message = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes the set fields in id order, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushMessageCommand_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Command) {
          field.Name = "Command";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Command);
          oprot.WriteFieldEnd();
        }
        // A null Message is not written, so the handler receives null.
        if (Message != null && __isset.Message) {
          field.Name = "Message";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Message);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "PushMessageCommand_args(Command: 4, Message: done)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushMessageCommand_args(");
      __sb.Append("Command: ");
      __sb.Append(Command);
      __sb.Append(", Message: ");
      __sb.Append(Message);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushMessageCommand; Success holds the returned bool.
  /// </summary>
  [Serializable]
  public class PushMessageCommand_result : TBase, TAbstractBase
  {
    /// <summary>
    /// Backing field for the bool answer to a push.
    /// </summary>
    private bool _Success;

    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool success;
    }

    /// <summary>
    /// The setter marks success so Write sends field 0.
    /// </summary>
    public bool Success
    {
      get
      {
        return _Success;
      }
      set
      {
        __isset.success = true;
        this._Success = value;
      }
    }

    /// <summary>
    /// Reads field 0 as Bool; with any other type it is skipped and counts as missing.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Only a Bool-typed field 0 is accepted as the answer.
            case 0:
              if (field.Type == TType.Bool)
              {
                Success = iprot.ReadBool();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes the answer as field 0 when set, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushMessageCommand_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Reply assigns the answer only after the handler returns.
        if (__isset.success) {
          field.Name = "Success";
          field.Type = TType.Bool;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Success);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "PushMessageCommand_result(Success: True)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushMessageCommand_result(");
      __sb.Append("Success: ");
      __sb.Append(Success);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushMessageListCommand.
  /// </summary>
  [Serializable]
  public class PushMessageListCommand_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Command number, field 1.
    /// </summary>
    private int _Command;
    /// <summary>
    /// The pushed strings, field 2; null until read or assigned.
    /// </summary>
    private List<string> _MessageList;

    /// <summary>
    /// Tracks which of the two fields were assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Command;
      public bool MessageList;
    }

    public int Command
    {
      get
      {
        return _Command;
      }
      set
      {
        __isset.Command = true;
        this._Command = value;
      }
    }

    /// <summary>
    /// The setter marks the list even for null; Write still leaves a null list out.
    /// </summary>
    public List<string> MessageList
    {
      get
      {
        return _MessageList;
      }
      set
      {
        __isset.MessageList = true;
        this._MessageList = value;
      }
    }

    /// <summary>
    /// Decodes Command (I32, id 1) and the string list (List, id 2); other fields are skipped.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.I32)
              {
                Command = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              // Only a List-typed field 2 is read, and anything else leaves MessageList null.
              if (field.Type == TType.List)
              {
                {
                  // A new list per read; its element count comes from the list header.
                  MessageList = new List<string>();
                  // A header count of 0 yields an empty list, which is different from the null
                  // left when the field is missing.
                  TList _list = iprot.ReadListBegin();
                  for (int _i = 0; _i < _list.Count; ++_i)
                  {
                    MessageList.Add(iprot.ReadString());
                  }
                  iprot.ReadListEnd();
                }
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes Command if set and the list if set and not null, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushMessageListCommand_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Command) {
          field.Name = "Command";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Command);
          oprot.WriteFieldEnd();
        }
        // The list is framed by a header holding the String element type and the count, and the
        // elements follow.
        if (MessageList != null && __isset.MessageList) {
          field.Name = "MessageList";
          field.Type = TType.List;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          // The count written must match the number of strings written, because the reader loops
          // exactly that many times.
          oprot.WriteListBegin(new TList(TType.String, MessageList.Count));
          foreach (string _iter in MessageList)
          {
            oprot.WriteString(_iter);
          }
          oprot.WriteListEnd();
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Appends MessageList through the list's own ToString.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushMessageListCommand_args(");
      __sb.Append("Command: ");
      __sb.Append(Command);
      __sb.Append(", MessageList: ");
      __sb.Append(MessageList);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushMessageListCommand; Success holds the returned bool.
  /// </summary>
  [Serializable]
  public class PushMessageListCommand_result : TBase, TAbstractBase
  {
    /// <summary>
    /// Backing field for the bool answer to a list push.
    /// </summary>
    private bool _Success;

    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool success;
    }

    /// <summary>
    /// The setter marks success so Write includes field 0.
    /// </summary>
    public bool Success
    {
      get
      {
        return _Success;
      }
      set
      {
        __isset.success = true;
        this._Success = value;
      }
    }

    /// <summary>
    /// Reads field 0 as Bool. Without it, the client reports a missing result.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Only a Bool-typed field 0 counts as the answer.
            case 0:
              if (field.Type == TType.Bool)
              {
                Success = iprot.ReadBool();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes the answer once assigned, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushMessageListCommand_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // An unset answer leaves an empty struct.
        if (__isset.success) {
          field.Name = "Success";
          field.Type = TType.Bool;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Success);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "PushMessageListCommand_result(Success: False)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushMessageListCommand_result(");
      __sb.Append("Success: ");
      __sb.Append(Success);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushStatusCommand.
  /// </summary>
  [Serializable]
  public class PushStatusCommand_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Command number, field 1.
    /// </summary>
    private int _Command;
    /// <summary>
    /// Pushed flag, field 2.
    /// </summary>
    private bool _Status;

    /// <summary>
    /// Tracks the two value fields.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Command;
      public bool Status;
    }

    /// <summary>
    /// The setter marks Command as present.
    /// </summary>
    public int Command
    {
      get
      {
        return _Command;
      }
      set
      {
        __isset.Command = true;
        this._Command = value;
      }
    }

    /// <summary>
    /// The setter marks Status, so false is written once assigned.
    /// </summary>
    public bool Status
    {
      get
      {
        return _Status;
      }
      set
      {
        __isset.Status = true;
        this._Status = value;
      }
    }

    /// <summary>
    /// Decodes I32 at id 1 and Bool at id 2; other ids and types are skipped.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.I32)
              {
                Command = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // A missing or mistyped Status leaves it false, which the handler can't tell from a
            // sent false.
            case 2:
              if (field.Type == TType.Bool)
              {
                Status = iprot.ReadBool();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Each field is written whenever its flag is set.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushStatusCommand_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Command) {
          field.Name = "Command";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Command);
          oprot.WriteFieldEnd();
        }
        // Written even when false, because only the flag decides.
        if (__isset.Status) {
          field.Name = "Status";
          field.Type = TType.Bool;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Status);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "PushStatusCommand_args(Command: 2, Status: False)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushStatusCommand_args(");
      __sb.Append("Command: ");
      __sb.Append(Command);
      __sb.Append(", Status: ");
      __sb.Append(Status);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushStatusCommand; Success holds the returned bool.
  /// </summary>
  [Serializable]
  public class PushStatusCommand_result : TBase, TAbstractBase
  {
    /// <summary>
    /// Backing field for the bool answer to a status push.
    /// </summary>
    private bool _Success;

    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool success;
    }

    /// <summary>
    /// The setter marks success so Write emits field 0.
    /// </summary>
    public bool Success
    {
      get
      {
        return _Success;
      }
      set
      {
        __isset.success = true;
        this._Success = value;
      }
    }

    /// <summary>
    /// Reads field 0 as Bool; anything else is skipped and treated as a missing answer.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Only a Bool-typed field 0 counts as the answer.
            case 0:
              if (field.Type == TType.Bool)
              {
                Success = iprot.ReadBool();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes the answer once assigned, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushStatusCommand_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Unset only when no value was assigned.
        if (__isset.success) {
          field.Name = "Success";
          field.Type = TType.Bool;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Success);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "PushStatusCommand_result(Success: True)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushStatusCommand_result(");
      __sb.Append("Success: ");
      __sb.Append(Success);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of TransferMessageCommand.
  /// </summary>
  [Serializable]
  public class TransferMessageCommand_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Command number, field 1.
    /// </summary>
    private int _Command;
    private string _Message;

    /// <summary>
    /// Flags for the two fields, set by the setters.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Command;
      public bool Message;
    }

    /// <summary>
    /// The setter marks Command as present.
    /// </summary>
    public int Command
    {
      get
      {
        return _Command;
      }
      set
      {
        __isset.Command = true;
        this._Command = value;
      }
    }

    /// <summary>
    /// The setter marks Message; a null value is still skipped on write.
    /// </summary>
    public string Message
    {
      get
      {
        return _Message;
      }
      set
      {
        __isset.Message = true;
        this._Message = value;
      }
    }

    /// <summary>
    /// Same layout as PushMessageCommand_args: I32 at id 1 and String at id 2.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Field 1 with a wrong type is skipped and leaves Command at 0.
            case 1:
              if (field.Type == TType.I32)
              {
                Command = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Field 2 with a wrong type is skipped and leaves Message null.
            case 2:
              if (field.Type == TType.String)
              {
                Message = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes the set fields and the Stop marker. Apart from the struct name, the bytes match a
    /// PushMessageCommand request.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("TransferMessageCommand_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Command) {
          field.Name = "Command";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Command);
          oprot.WriteFieldEnd();
        }
        // A null Message is left out, so the handler sees null.
        if (Message != null && __isset.Message) {
          field.Name = "Message";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Message);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "TransferMessageCommand_args(Command: 7, Message: hi)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("TransferMessageCommand_args(");
      __sb.Append("Command: ");
      __sb.Append(Command);
      __sb.Append(", Message: ");
      __sb.Append(Message);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of TransferMessageCommand.
  /// </summary>
  [Serializable]
  public class TransferMessageCommand_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Has no fields of its own. Every field present is skipped until the Stop marker, so whatever
    /// the peer wrote is consumed.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        // Even an empty struct must be read in full, or the next reply would be decoded from the
        // wrong position.
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Every id takes this branch, because no field is defined.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes just the struct frame and the Stop marker. This empty reply is what
    /// recv_TransferMessageCommand waits for.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("TransferMessageCommand_result");
        oprot.WriteStructBegin(struc);
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Always "TransferMessageCommand_result()".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("TransferMessageCommand_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of TransferStatusCommand.
  /// </summary>
  [Serializable]
  public class TransferStatusCommand_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Command number, field 1.
    /// </summary>
    private int _Command;
    private bool _Status;

    /// <summary>
    /// Tracks the two value fields.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Command;
      public bool Status;
    }

    /// <summary>
    /// The setter marks Command as present.
    /// </summary>
    public int Command
    {
      get
      {
        return _Command;
      }
      set
      {
        __isset.Command = true;
        this._Command = value;
      }
    }

    /// <summary>
    /// The setter marks Status, so false is sent once assigned.
    /// </summary>
    public bool Status
    {
      get
      {
        return _Status;
      }
      set
      {
        __isset.Status = true;
        this._Status = value;
      }
    }

    /// <summary>
    /// Decodes I32 at id 1 and Bool at id 2; other fields are skipped.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.I32)
              {
                Command = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // A missing or mistyped Status reads as false.
            case 2:
              if (field.Type == TType.Bool)
              {
                Status = iprot.ReadBool();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes each field whose flag is set, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("TransferStatusCommand_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Command) {
          field.Name = "Command";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Command);
          oprot.WriteFieldEnd();
        }
        // Written whenever set, false included.
        if (__isset.Status) {
          field.Name = "Status";
          field.Type = TType.Bool;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Status);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// For example, "TransferStatusCommand_args(Command: 0, Status: True)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("TransferStatusCommand_args(");
      __sb.Append("Command: ");
      __sb.Append(Command);
      __sb.Append(", Status: ");
      __sb.Append(Status);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of TransferStatusCommand.
  /// </summary>
  [Serializable]
  public class TransferStatusCommand_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Has no fields; it skips everything up to the Stop marker so the reply is fully consumed.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          switch (field.ID)
          {
            // Every field id lands here and is skipped.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Only the struct frame and the Stop marker are written, which is the whole reply to a status
    /// transfer.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("TransferStatusCommand_result");
        oprot.WriteStructBegin(struc);
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Always "TransferStatusCommand_result()".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("TransferStatusCommand_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
