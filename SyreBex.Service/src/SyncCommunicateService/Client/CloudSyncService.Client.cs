/*
 * Defines request and reply structures for seven calls, PushSyncRoot through SendFilePaths, as
 * pairs of _args and _result classes that serialize themselves over a Thrift TProtocol. Every
 * _args class carries one string field with ID 1. Its Write emits that field only when it is
 * non-null and marked in the class's Isset struct. Read walks fields until the Stop marker, fills
 * known IDs of the expected type through the property setter, and skips everything else. Five
 * _result classes have no fields and exchange an empty struct, while GetFileState_result and
 * SendFilePaths_result carry an i32 Success with ID 0.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace SyncCommunicateService.Client
{
  /// <summary>
  /// Request payload for PushSyncRoot: a single optional string sent as field 1, with nothing else
  /// on the wire but the struct framing and Stop marker.
  /// </summary>
  [Serializable]
  public class PushSyncRoot_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Backing store for SyncRoot; it stays null until assigned, and whether it reaches the wire
    /// depends on both this value and the matching __isset flag.
    /// </summary>
    private string _SyncRoot;

    /// <summary>
    /// Presence flags, kept as a public field so a caller can clear a flag and keep an assigned
    /// value out of Write and ToString without touching the value itself.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      /// <summary>
      /// Set true by the SyncRoot setter on any assignment, including an assignment of null.
      /// </summary>
      public bool SyncRoot;
    }

    public string SyncRoot
    {
      get
      {
        return _SyncRoot;
      }
      // Marks the field present before storing it, so even assigning null flips the flag; Write
      // still drops a null because it checks the value as well as the flag.
      set
      {
        __isset.SyncRoot = true;
        this._SyncRoot = value;
      }
    }


    public PushSyncRoot_args()
    {
    }

    /// <summary>
    /// Fills this instance from iprot by reading field headers until Stop. Fields are matched by
    /// numeric ID, never by name, so an incoming field keeps landing in SyncRoot as long as it
    /// carries ID 1 and string type.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      // Counts this struct toward the protocol's nesting depth; the finally block undoes the count
      // even when a read throws partway through.
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local1;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local1 = iprot.ReadFieldBegin();
          // Stop ends the struct and has no field body, so the loop exits before ReadFieldEnd is
          // called for it.
          if (field_iprot_local1.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local1.ID)
          {
            case 1:
              // An ID 1 field with a non-string type is skipped rather than rejected, leaving
              // SyncRoot null and its flag false.
              if (field_iprot_local1.Type == TType.String)
              {
                // Assigning through the property, not the backing field, is what sets
                // __isset.SyncRoot after a successful read.
                SyncRoot = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field_iprot_local1.Type);
              }
              break;
            // Unknown IDs are consumed with Skip so the reader stays aligned on the next field
            // header; input holding only unknown fields yields an instance with nothing set.
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local1.Type);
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
    /// Writes struct begin, the SyncRoot field if present, then Stop and struct end. Stop is
    /// written in every case, so an empty instance serializes as an empty struct that Read accepts.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushSyncRoot_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Both checks must pass: a null with the flag set, or a value whose flag was cleared, is
        // omitted. Example: new PushSyncRoot_args { SyncRoot = null } writes no field 1, only
        // Stop.
        if (SyncRoot != null && __isset.SyncRoot) {
          field.Name = "SyncRoot";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SyncRoot);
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
    /// Builds debug text such as PushSyncRoot_args(SyncRoot: abc) when the field is set and
    /// non-null, or PushSyncRoot_args() otherwise.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushSyncRoot_args(");
      bool __first = true;
      if (SyncRoot != null && __isset.SyncRoot) {
        // With a single field, __first is still true at this point, so no separator is ever
        // appended here.
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SyncRoot: ");
        __sb.Append(SyncRoot);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply payload for PushSyncRoot with no fields; the exchange carries only struct framing, so no
  /// value comes back to the caller.
  /// </summary>
  [Serializable]
  public class PushSyncRoot_result : TBase, TAbstractBase
  {

    public PushSyncRoot_result()
    {
    }

    /// <summary>
    /// Reads and discards every field until Stop, since no ID is known here; a reply carrying extra
    /// fields is still consumed without error.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local2;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local2 = iprot.ReadFieldBegin();
          if (field_iprot_local2.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local2.ID)
          {
            // Every ID falls to Skip, which reads past the field body whatever its type.
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local2.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        // Writes an empty struct: begin, Stop, end, with no field headers.
        TStruct struc = new TStruct("PushSyncRoot_result");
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
    /// Always returns PushSyncRoot_result() because there is nothing to list.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushSyncRoot_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Request for PushModifiedSyncRoot; the same single-string, field-1 shape as PushSyncRoot_args,
  /// holding ModifiedSyncRoot.
  /// </summary>
  [Serializable]
  public class PushModifiedSyncRoot_args : TBase, TAbstractBase
  {
    private string _ModifiedSyncRoot;

    /// <summary>
    /// Clearing ModifiedSyncRoot in this struct hides an assigned value from Write and ToString.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool ModifiedSyncRoot;
    }

    public string ModifiedSyncRoot
    {
      get
      {
        return _ModifiedSyncRoot;
      }
      // Flag is raised before the store, so any assignment, null included, counts as set.
      set
      {
        __isset.ModifiedSyncRoot = true;
        this._ModifiedSyncRoot = value;
      }
    }


    public PushModifiedSyncRoot_args()
    {
    }

    /// <summary>
    /// Same loop as PushSyncRoot_args.Read: ID 1 of string type fills ModifiedSyncRoot through its
    /// setter, and anything else is skipped.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local4;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local4 = iprot.ReadFieldBegin();
          if (field_iprot_local4.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local4.ID)
          {
            case 1:
              // A wrong-typed field 1 is skipped, leaving ModifiedSyncRoot null and unflagged.
              if (field_iprot_local4.Type == TType.String)
              {
                ModifiedSyncRoot = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field_iprot_local4.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local4.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushModifiedSyncRoot_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Written only when non-null and flagged; otherwise the request carries just the Stop
        // marker.
        if (ModifiedSyncRoot != null && __isset.ModifiedSyncRoot) {
          field.Name = "ModifiedSyncRoot";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(ModifiedSyncRoot);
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
    /// Produces PushModifiedSyncRoot_args(ModifiedSyncRoot: x) or, when unset or null,
    /// PushModifiedSyncRoot_args().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushModifiedSyncRoot_args(");
      bool __first = true;
      if (ModifiedSyncRoot != null && __isset.ModifiedSyncRoot) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ModifiedSyncRoot: ");
        __sb.Append(ModifiedSyncRoot);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Empty reply for PushModifiedSyncRoot; only framing and Stop travel on the wire.
  /// </summary>
  [Serializable]
  public class PushModifiedSyncRoot_result : TBase, TAbstractBase
  {

    public PushModifiedSyncRoot_result()
    {
    }

    /// <summary>
    /// Consumes and ignores all fields up to Stop, so any fields the peer sends have no effect on
    /// this instance.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local5;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local5 = iprot.ReadFieldBegin();
          if (field_iprot_local5.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local5.ID)
          {
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local5.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        // Empty struct body: begin, Stop, end.
        TStruct struc = new TStruct("PushModifiedSyncRoot_result");
        oprot.WriteStructBegin(struc);

        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushModifiedSyncRoot_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Request carrying ModifiedRootSucceed as string field 1; the text is passed through as is, with
  /// no parsing or checking in this class.
  /// </summary>
  [Serializable]
  public class PushModifiedRootSucceed_args : TBase, TAbstractBase
  {
    private string _ModifiedRootSucceed;

    /// <summary>
    /// Presence flag for ModifiedRootSucceed, raised by its setter and consulted by Write and
    /// ToString.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool ModifiedRootSucceed;
    }

    public string ModifiedRootSucceed
    {
      get
      {
        return _ModifiedRootSucceed;
      }
      // Marks the field set on every assignment; a null stored here is still left out of Write by
      // the null check there.
      set
      {
        __isset.ModifiedRootSucceed = true;
        this._ModifiedRootSucceed = value;
      }
    }


    public PushModifiedRootSucceed_args()
    {
    }

    /// <summary>
    /// Reads until Stop, keeping only an ID 1 string; the depth counter is restored in the finally
    /// block on every path.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local6;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local6 = iprot.ReadFieldBegin();
          if (field_iprot_local6.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local6.ID)
          {
            case 1:
              // Type check guards against a peer sending field 1 with another type; such a field
              // is skipped instead of misread.
              if (field_iprot_local6.Type == TType.String)
              {
                ModifiedRootSucceed = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field_iprot_local6.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local6.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushModifiedRootSucceed_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Both a non-null value and the flag are required for field 1 to be written.
        if (ModifiedRootSucceed != null && __isset.ModifiedRootSucceed) {
          field.Name = "ModifiedRootSucceed";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(ModifiedRootSucceed);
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
    /// Returns PushModifiedRootSucceed_args(ModifiedRootSucceed: x) when set, else the bare name
    /// with empty parentheses.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushModifiedRootSucceed_args(");
      bool __first = true;
      if (ModifiedRootSucceed != null && __isset.ModifiedRootSucceed) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ModifiedRootSucceed: ");
        __sb.Append(ModifiedRootSucceed);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Empty reply for PushModifiedRootSucceed.
  /// </summary>
  [Serializable]
  public class PushModifiedRootSucceed_result : TBase, TAbstractBase
  {

    public PushModifiedRootSucceed_result()
    {
    }

    /// <summary>
    /// Skips every incoming field until Stop; the instance stays unchanged.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local7;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local7 = iprot.ReadFieldBegin();
          if (field_iprot_local7.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local7.ID)
          {
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local7.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        // Only begin, Stop and end are written.
        TStruct struc = new TStruct("PushModifiedRootSucceed_result");
        oprot.WriteStructBegin(struc);

        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushModifiedRootSucceed_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Request for MainToCloudSyncReserved with one string field 1. The property is PushInfo while
  /// its flag and written field name are pushInfo; Read matches on ID only, so the spelling does
  /// not affect decoding here.
  /// </summary>
  [Serializable]
  public class MainToCloudSyncReserved_args : TBase, TAbstractBase
  {
    private string _pushInfo;

    /// <summary>
    /// The flag member is spelled pushInfo, not PushInfo; code that sets or clears __isset directly
    /// must use this spelling.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool pushInfo;
    }

    public string PushInfo
    {
      get
      {
        return _pushInfo;
      }
      // Raises __isset.pushInfo, then stores the value, even when it is null.
      set
      {
        __isset.pushInfo = true;
        this._pushInfo = value;
      }
    }


    public MainToCloudSyncReserved_args()
    {
    }

    /// <summary>
    /// Same ID-matching loop as the other _args readers; a string under ID 1 becomes PushInfo and
    /// sets its flag.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local8;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local8 = iprot.ReadFieldBegin();
          if (field_iprot_local8.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local8.ID)
          {
            case 1:
              if (field_iprot_local8.Type == TType.String)
              {
                // Going through the PushInfo setter marks the field set after decoding.
                PushInfo = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field_iprot_local8.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local8.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("MainToCloudSyncReserved_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The name handed to the protocol is pushInfo, while ToString labels the same value
        // PushInfo.
        if (PushInfo != null && __isset.pushInfo) {
          field.Name = "pushInfo";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(PushInfo);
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
    /// Yields MainToCloudSyncReserved_args(PushInfo: x) when non-null and flagged, otherwise
    /// MainToCloudSyncReserved_args().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("MainToCloudSyncReserved_args(");
      bool __first = true;
      if (PushInfo != null && __isset.pushInfo) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PushInfo: ");
        __sb.Append(PushInfo);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Empty reply for MainToCloudSyncReserved.
  /// </summary>
  [Serializable]
  public class MainToCloudSyncReserved_result : TBase, TAbstractBase
  {

    public MainToCloudSyncReserved_result()
    {
    }

    /// <summary>
    /// Reads and drops all fields until Stop.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local9;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local9 = iprot.ReadFieldBegin();
          if (field_iprot_local9.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local9.ID)
          {
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local9.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        // Writes the empty struct: begin, Stop, end.
        TStruct struc = new TStruct("MainToCloudSyncReserved_result");
        oprot.WriteStructBegin(struc);

        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("MainToCloudSyncReserved_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Request for CloudSyncToMainReserved carrying Pushcallback as string field 1; the flag and
  /// written name use lowercase pushcallback.
  /// </summary>
  [Serializable]
  public class CloudSyncToMainReserved_args : TBase, TAbstractBase
  {
    private string _pushcallback;

    /// <summary>
    /// Flag member is spelled pushcallback; clearing it keeps Pushcallback out of Write and
    /// ToString.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool pushcallback;
    }

    public string Pushcallback
    {
      get
      {
        return _pushcallback;
      }
      // Marks pushcallback set before storing, so a null assignment still flips the flag.
      set
      {
        __isset.pushcallback = true;
        this._pushcallback = value;
      }
    }


    public CloudSyncToMainReserved_args()
    {
    }

    /// <summary>
    /// Matches field ID 1 with string type into Pushcallback; all other fields, including
    /// wrong-typed ID 1, are skipped.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local10;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local10 = iprot.ReadFieldBegin();
          if (field_iprot_local10.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local10.ID)
          {
            case 1:
              if (field_iprot_local10.Type == TType.String)
              {
                Pushcallback = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field_iprot_local10.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local10.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CloudSyncToMainReserved_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Field 1 is written only when Pushcallback is non-null and flagged.
        if (Pushcallback != null && __isset.pushcallback) {
          field.Name = "pushcallback";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Pushcallback);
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
    /// Shows CloudSyncToMainReserved_args(Pushcallback: x) or the empty form.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CloudSyncToMainReserved_args(");
      bool __first = true;
      if (Pushcallback != null && __isset.pushcallback) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Pushcallback: ");
        __sb.Append(Pushcallback);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Empty reply for CloudSyncToMainReserved.
  /// </summary>
  [Serializable]
  public class CloudSyncToMainReserved_result : TBase, TAbstractBase
  {

    public CloudSyncToMainReserved_result()
    {
    }

    /// <summary>
    /// All incoming fields are skipped until Stop.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local11;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local11 = iprot.ReadFieldBegin();
          if (field_iprot_local11.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local11.ID)
          {
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local11.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        // Emits only framing and Stop.
        TStruct struc = new TStruct("CloudSyncToMainReserved_result");
        oprot.WriteStructBegin(struc);

        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CloudSyncToMainReserved_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Request for GetFileState carrying Filepath as string field 1; the path text is sent unchanged,
  /// with no normalization or validation here.
  /// </summary>
  [Serializable]
  public class GetFileState_args : TBase, TAbstractBase
  {
    private string _filepath;

    /// <summary>
    /// Presence flag for Filepath, named filepath; Write and ToString check it together with a null
    /// test.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool filepath;
    }

    public string Filepath
    {
      get
      {
        return _filepath;
      }
      // Sets the filepath flag, then stores the value; null is accepted and only dropped at Write
      // time.
      set
      {
        __isset.filepath = true;
        this._filepath = value;
      }
    }


    public GetFileState_args()
    {
    }

    /// <summary>
    /// Reads until Stop, filling Filepath from an ID 1 string and skipping every other field.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local12;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local12 = iprot.ReadFieldBegin();
          if (field_iprot_local12.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local12.ID)
          {
            case 1:
              // A field 1 of another type is skipped, so Filepath stays null and unflagged.
              if (field_iprot_local12.Type == TType.String)
              {
                Filepath = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field_iprot_local12.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local12.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("GetFileState_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Omits field 1 unless Filepath is both non-null and flagged, leaving only the Stop
        // marker.
        if (Filepath != null && __isset.filepath) {
          field.Name = "filepath";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Filepath);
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
    /// Example: Filepath = "a.txt" gives GetFileState_args(Filepath: a.txt); unset gives
    /// GetFileState_args().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetFileState_args(");
      bool __first = true;
      if (Filepath != null && __isset.filepath) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Filepath: ");
        __sb.Append(Filepath);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply for GetFileState with an int Success in field 0. An int cannot be null, so presence is
  /// tracked only by __isset.success; a Success never read or assigned returns 0, which looks like
  /// a real 0 unless the flag is checked.
  /// </summary>
  [Serializable]
  public class GetFileState_result : TBase, TAbstractBase
  {
    /// <summary>
    /// Defaults to 0 until a value is read or assigned.
    /// </summary>
    private int _success;

    /// <summary>
    /// The only record of whether Success holds a received or assigned value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool success;
    }

    public int Success
    {
      get
      {
        return _success;
      }
      // Any assignment, including 0, marks Success as set.
      set
      {
        __isset.success = true;
        this._success = value;
      }
    }


    public GetFileState_result()
    {
    }

    /// <summary>
    /// Reads until Stop, taking an I32 under ID 0 as Success and skipping everything else.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local13;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local13 = iprot.ReadFieldBegin();
          if (field_iprot_local13.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local13.ID)
          {
            // Field 0 is the reply value slot; if it arrives with a type other than I32 it is
            // skipped, and Success stays 0 with its flag false.
            case 0:
              if (field_iprot_local13.Type == TType.I32)
              {
                Success = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field_iprot_local13.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local13.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("GetFileState_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();

        // Only the flag is checked, since an int has no null; with the flag clear the reply
        // carries just the Stop marker.
        if (this.__isset.success)
        {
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
    /// Example: after Success = 3 this returns GetFileState_result(Success: 3); with no value set,
    /// GetFileState_result().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetFileState_result(");
      bool __first = true;
      if (this.__isset.success)
      {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Success: ");
        __sb.Append(Success);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Request for SendFilePaths carrying FilePaths as a single string field 1; any number of paths
  /// must already be packed into that one string, which this class neither splits nor joins.
  /// </summary>
  [Serializable]
  public class SendFilePaths_args : TBase, TAbstractBase
  {
    private string _filePaths;

    /// <summary>
    /// Flag filePaths, checked with a null test by Write and ToString.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool filePaths;
    }

    public string FilePaths
    {
      get
      {
        return _filePaths;
      }
      // Raises the filePaths flag before storing the value, so null assignments also count as set.
      set
      {
        __isset.filePaths = true;
        this._filePaths = value;
      }
    }


    public SendFilePaths_args()
    {
    }

    /// <summary>
    /// Reads until Stop, keeping an ID 1 string as FilePaths and skipping all other fields.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local14;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local14 = iprot.ReadFieldBegin();
          if (field_iprot_local14.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local14.ID)
          {
            case 1:
              // Setting through the property marks filePaths after a successful read.
              if (field_iprot_local14.Type == TType.String)
              {
                FilePaths = iprot.ReadString();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field_iprot_local14.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local14.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("SendFilePaths_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Field 1 is written only when FilePaths is non-null and flagged; otherwise the request is
        // an empty struct.
        if (FilePaths != null && __isset.filePaths) {
          field.Name = "filePaths";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(FilePaths);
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
    /// Returns SendFilePaths_args(FilePaths: x) when set, else SendFilePaths_args().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SendFilePaths_args(");
      bool __first = true;
      if (FilePaths != null && __isset.filePaths) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("FilePaths: ");
        __sb.Append(FilePaths);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply for SendFilePaths with the same i32 field 0 layout as GetFileState_result; Success reads
  /// 0 when absent, so __isset.success tells a missing value from a real 0.
  /// </summary>
  [Serializable]
  public class SendFilePaths_result : TBase, TAbstractBase
  {
    /// <summary>
    /// Zero until read or assigned.
    /// </summary>
    private int _success;

    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool success;
    }

    public int Success
    {
      get
      {
        return _success;
      }
      // Flags Success on every assignment, 0 included.
      set
      {
        __isset.success = true;
        this._success = value;
      }
    }


    public SendFilePaths_result()
    {
    }

    /// <summary>
    /// Accepts only an I32 at ID 0; other fields and a wrong-typed field 0 are skipped.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field_iprot_local15;
        iprot.ReadStructBegin();
        while (true)
        {
          field_iprot_local15 = iprot.ReadFieldBegin();
          if (field_iprot_local15.Type == TType.Stop)
          {
            break;
          }
          switch (field_iprot_local15.ID)
          {
            // ID 0 holds the reply value, unlike the ID 1 used by the _args classes.
            case 0:
              if (field_iprot_local15.Type == TType.I32)
              {
                Success = iprot.ReadI32();
              }
              else
              {
                TProtocolUtil.Skip(iprot, field_iprot_local15.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field_iprot_local15.Type);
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("SendFilePaths_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();

        // Written only when flagged; an unflagged reply sends just Stop, which a reader decodes as
        // Success 0 with the flag false.
        if (this.__isset.success)
        {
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
    /// Example: Success = 1 gives SendFilePaths_result(Success: 1); unset gives
    /// SendFilePaths_result().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SendFilePaths_result(");
      bool __first = true;
      if (this.__isset.success)
      {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Success: ");
        __sb.Append(Success);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
