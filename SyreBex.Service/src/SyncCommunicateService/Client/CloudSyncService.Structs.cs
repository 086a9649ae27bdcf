/*
 * Defines the Thrift argument and reply structs for the calls named in their type names, one pair
 * per call, such as PushUserId and CSharpCallCppLogout. Every args struct carries at most one
 * field, at ID 1, holding a string or a bool. The reply structs carry no fields, except
 * CSharpCallCppLogout_result, whose bool sits at ID 0. Read walks the fields until the Stop
 * marker, keeps those whose ID and type both match and skips the rest. Write emits only the fields
 * recorded as set in __isset, then the Stop marker. Both wrap their work in the protocol's
 * recursion-depth counter inside try/finally, so the count stays balanced when a call throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace SyncCommunicateService.Client
{
  /// <summary>
  /// Arguments of PushUserId.
  /// </summary>
  [Serializable]
  public class PushUserId_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Backing store for UserId. It stays null until the setter runs, and Write never sends a null
    /// value.
    /// </summary>
    private string _UserId;

    /// <summary>
    /// Records which fields were assigned through their setters. Because it is public, clearing
    /// UserId here stops Write from sending the value while the value itself stays in place.
    /// </summary>
    public Isset __isset;
    /// <summary>
    /// Marked serializable because it is a value field of a serializable class and is saved along
    /// with it.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool UserId;
    }

    public string UserId
    {
      get
      {
        return _UserId;
      }
      // Every assignment, null included, marks the field as set; Write still checks for null
      // separately.
      set
      {
        __isset.UserId = true;
        this._UserId = value;
      }
    }

    /// <summary>
    /// Fills this instance from the protocol. Fields missing from the input keep whatever value the
    /// object already had, so a reused instance is not cleared.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      // Raises the protocol's nesting count, which the protocol checks against its depth limit.
      // The finally block lowers it again even if reading throws.
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        // Reads fields in whatever order the sender wrote them, until the Stop marker ends the
        // struct.
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop)
          {
            break;
          }
          // Fields are matched by numeric ID, not by name; the field name is never read.
          switch (field.ID)
          {
            case 1:
              // Both ID and type must match. An ID 1 field of any other type, such as an integer,
              // is skipped and UserId is left as it was.
              if (field.Type == TType.String)
              {
                // If the input repeats field 1, each copy overwrites the previous one, so the last
                // one wins.
                UserId = iprot.ReadString();
              }
              else
              {
                // Skip consumes the whole value of the given type, including nested containers, so
                // the next ReadFieldBegin starts at the following field.
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Unknown IDs, such as a field 2 from a peer that sends more fields, are consumed and
            // dropped, so extra fields do not break reading.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          // Called for every field, kept or skipped, to balance ReadFieldBegin.
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        // Runs on success and on exceptions, keeping the depth count balanced for the next read on
        // this protocol.
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Serializes the set fields followed by the Stop marker. The struct name is passed to the
    /// protocol, but the binary and compact protocols do not put struct names on the wire.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushUserId_args");
        oprot.WriteStructBegin(struc);
        // One TField is reused for every field this method writes.
        TField field = new TField();
        // UserId is sent only when it was assigned and is not null. An empty string still counts
        // as a value and is sent.
        if (UserId != null && __isset.UserId) {
          field.Name = "UserId";
          field.Type = TType.String;
          // ID 1 is what the reader matches on, so it must stay equal to the case label in Read.
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(UserId);
          oprot.WriteFieldEnd();
        }
        // The Stop marker is always written, even when there are no fields, because the reader
        // loops until it sees it.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Renders for logs as "PushUserId_args(UserId: x)"; a null UserId prints nothing after the
    /// colon.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushUserId_args(");
      __sb.Append("UserId: ");
      __sb.Append(UserId);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushUserId.
  /// </summary>
  [Serializable]
  public class PushUserId_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes a reply struct that has no fields of its own: every field read is skipped until
    /// Stop.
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
            // With no case labels, every field lands here, including any sent at ID 0.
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
    /// Writes an empty reply: struct begin, the Stop marker and struct end, nothing else.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushUserId_result");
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
    /// Always renders as "PushUserId_result()", since there is no state to show.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushUserId_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushAT.
  /// </summary>
  [Serializable]
  public class PushAT_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Holds the AccessToken text; null until assigned.
    /// </summary>
    private string _AccessToken;

    /// <summary>
    /// Tracks whether AccessToken was assigned, separately from whether it is null.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool AccessToken;
    }

    public string AccessToken
    {
      get
      {
        return _AccessToken;
      }
      set
      {
        // Assigning null still marks AccessToken as set, yet Write omits a null value, so the set
        // flag alone does not mean the field is sent.
        __isset.AccessToken = true;
        this._AccessToken = value;
      }
    }

    /// <summary>
    /// The mirror of Write: reads field 1 as a string into AccessToken and skips everything else.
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
              // A value sent with any other wire type is skipped, which leaves AccessToken null on
              // a fresh instance.
              if (field.Type == TType.String)
              {
                AccessToken = iprot.ReadString();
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
          // Ends each field, whether it was kept or skipped, before the next ReadFieldBegin.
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
    /// Writes field 1 only when a non-null value was assigned, then the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushAT_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Both tests are needed. A fresh instance has __isset false, and a null assignment has
        // __isset true with no value to write.
        if (AccessToken != null && __isset.AccessToken) {
          field.Name = "AccessToken";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(AccessToken);
          oprot.WriteFieldEnd();
        }
        // The reader's loop ends only on this marker, so it is written whether or not field 1 was.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Includes the AccessToken text exactly as it is held.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushAT_args(");
      __sb.Append("AccessToken: ");
      __sb.Append(AccessToken);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushAT.
  /// </summary>
  [Serializable]
  public class PushAT_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Reads and discards every field of the PushAT reply until the Stop marker.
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
            // No field IDs are known here, so each field is skipped whatever its type.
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
    /// Writes the empty PushAT reply; the Stop marker alone makes it a complete struct.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushAT_result");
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
    /// Fixed text, since the reply holds no values.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushAT_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushIsOffline.
  /// </summary>
  [Serializable]
  public class PushIsOffline_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Although the name reads like a flag, the value is carried as a string, not a bool.
    /// </summary>
    private string _IsOffline;

    /// <summary>
    /// Holds one flag, for IsOffline, checked by Write before sending.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IsOffline;
    }

    public string IsOffline
    {
      get
      {
        return _IsOffline;
      }
      set
      {
        // Marks IsOffline as assigned. Write relies on this flag together with the null check.
        __isset.IsOffline = true;
        this._IsOffline = value;
      }
    }

    /// <summary>
    /// Reads field 1 only when it arrives as a string; a peer that sends a bool at ID 1 has it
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
            case 1:
              // This type test is what rejects a bool: TType.String is required for the value to
              // be kept.
              if (field.Type == TType.String)
              {
                IsOffline = iprot.ReadString();
              }
              else
              {
                // Consumes the mismatched value so the stream stays aligned on field boundaries.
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
    /// Emits IsOffline at ID 1 as a string when it is assigned and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsOffline_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // An empty string passes this test and is sent as a zero-length string.
        if (IsOffline != null && __isset.IsOffline) {
          field.Name = "IsOffline";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IsOffline);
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
    /// A null IsOffline prints as "PushIsOffline_args(IsOffline: )".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsOffline_args(");
      __sb.Append("IsOffline: ");
      __sb.Append(IsOffline);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushIsOffline.
  /// </summary>
  [Serializable]
  public class PushIsOffline_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Reply reader for PushIsOffline. It keeps nothing and only moves past the struct.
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
            // Every incoming field is skipped by its type, so any content a peer adds is
            // tolerated.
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
    /// The reply is written with no fields at all.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsOffline_result");
        oprot.WriteStructBegin(struc);
        // Stop ends the struct and is written unconditionally.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Prints the fixed text "PushIsOffline_result()".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsOffline_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushATLost.
  /// </summary>
  [Serializable]
  public class PushATLost_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Value of ATLost as a string; null until set.
    /// </summary>
    private string _ATLost;

    /// <summary>
    /// Flag for ATLost. It is changed only by the property setter or by direct assignment to this
    /// public struct.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool ATLost;
    }

    /// <summary>
    /// Read and Write both go through this property, so the set flag stays in step with the value.
    /// </summary>
    public string ATLost
    {
      get
      {
        return _ATLost;
      }
      set
      {
        // Sets the flag first, then the value; both happen on every assignment.
        __isset.ATLost = true;
        this._ATLost = value;
      }
    }

    /// <summary>
    /// Reading a second message into the same instance keeps ATLost from the first one if the
    /// second lacks field 1.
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
              // Only a string-typed field 1 is assigned; any other type falls through to Skip.
              if (field.Type == TType.String)
              {
                ATLost = iprot.ReadString();
              }
              else
              {
                // Skip reads past the value without storing it.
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
    /// Writes ATLost at ID 1 when it is set and not null, followed by Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushATLost_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // A fresh instance writes no field, since ATLost has never been assigned.
        if (ATLost != null && __isset.ATLost) {
          field.Name = "ATLost";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(ATLost);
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
    /// Null prints as nothing after the colon, just like an empty string, so the log text cannot
    /// tell them apart.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushATLost_args(");
      __sb.Append("ATLost: ");
      __sb.Append(ATLost);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushATLost.
  /// </summary>
  [Serializable]
  public class PushATLost_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Drains the reply struct: fields are read and skipped until Stop.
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
            // Any field ID, including 0, is skipped because the struct defines no field.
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
    /// Empty reply: only the struct framing and Stop are written.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushATLost_result");
        oprot.WriteStructBegin(struc);
        // Stop is required so the reader knows the struct has ended.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Constant output, since there is nothing to print.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushATLost_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushIsOnline.
  /// </summary>
  [Serializable]
  public class PushIsOnline_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Backing string for IsOnline; a string, not a bool, despite the name.
    /// </summary>
    private string _IsOnline;

    /// <summary>
    /// Assignment flag for IsOnline, checked by Write.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IsOnline;
    }

    /// <summary>
    /// Assigning through this property is what marks the field as set; assigning _IsOnline directly
    /// would not.
    /// </summary>
    public string IsOnline
    {
      get
      {
        return _IsOnline;
      }
      set
      {
        // Set to true even when the value is null. The flag never goes back to false on its own.
        __isset.IsOnline = true;
        this._IsOnline = value;
      }
    }

    /// <summary>
    /// Accepts field 1 as a string and ignores every other field.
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
              // The wire type must be String; the same ID with another type is skipped.
              if (field.Type == TType.String)
              {
                IsOnline = iprot.ReadString();
              }
              else
              {
                // The mismatched value is consumed, not stored.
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
    /// Writes IsOnline at ID 1 when it is assigned and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsOnline_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Null is never written, so a receiver sees the field as absent rather than empty.
        if (IsOnline != null && __isset.IsOnline) {
          field.Name = "IsOnline";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IsOnline);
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
    /// Example: IsOnline = "1" prints "PushIsOnline_args(IsOnline: 1)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsOnline_args(");
      __sb.Append("IsOnline: ");
      __sb.Append(IsOnline);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushIsOnline.
  /// </summary>
  [Serializable]
  public class PushIsOnline_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Reads past the PushIsOnline reply without keeping any field.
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
            // Every field goes to Skip, since the struct defines none.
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
    /// Writes an empty reply struct.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsOnline_result");
        oprot.WriteStructBegin(struc);
        // Stop closes the struct and is written every time.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Always returns the same text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsOnline_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushIllegalFilename.
  /// </summary>
  [Serializable]
  public class PushIllegalFilename_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Holds the IllegalFilename text; null until set.
    /// </summary>
    private string _IllegalFilename;

    /// <summary>
    /// Set flag for IllegalFilename, checked together with null in Write.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IllegalFilename;
    }

    /// <summary>
    /// The setter records the assignment in __isset before storing the value.
    /// </summary>
    public string IllegalFilename
    {
      get
      {
        return _IllegalFilename;
      }
      set
      {
        // An assignment marks the field as set, whether the value is null or not.
        __isset.IllegalFilename = true;
        this._IllegalFilename = value;
      }
    }

    /// <summary>
    /// Reads field 1 as a string into IllegalFilename; other fields and types are skipped.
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
              // An ID 1 field with a non-string type is not an error; its value is simply skipped.
              if (field.Type == TType.String)
              {
                IllegalFilename = iprot.ReadString();
              }
              else
              {
                // Skip leaves the stream positioned at the next field header.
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
    /// Writes IllegalFilename at ID 1 when it is assigned and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIllegalFilename_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The string's content is not checked; only null keeps it from being sent.
        if (IllegalFilename != null && __isset.IllegalFilename) {
          field.Name = "IllegalFilename";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IllegalFilename);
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
    /// Shows the file name text unchanged between the colon and the closing parenthesis.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIllegalFilename_args(");
      __sb.Append("IllegalFilename: ");
      __sb.Append(IllegalFilename);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushIllegalFilename.
  /// </summary>
  [Serializable]
  public class PushIllegalFilename_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Skips every field of the reply until Stop.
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
            // Catches every ID, since the reply defines no fields.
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
    /// Writes the empty reply: struct framing and the Stop marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIllegalFilename_result");
        oprot.WriteStructBegin(struc);
        // The Stop marker is written unconditionally.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIllegalFilename_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushSpaceNotEnough.
  /// </summary>
  [Serializable]
  public class PushSpaceNotEnough_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The SpaceNotEnough value, carried as a string.
    /// </summary>
    private string _SpaceNotEnough;

    /// <summary>
    /// Whether SpaceNotEnough has been assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool SpaceNotEnough;
    }

    /// <summary>
    /// Read and Write both use this property, so the flag and the value stay paired.
    /// </summary>
    public string SpaceNotEnough
    {
      get
      {
        return _SpaceNotEnough;
      }
      set
      {
        // Each assignment sets the flag. The only way back to unset is clearing
        // __isset.SpaceNotEnough directly.
        __isset.SpaceNotEnough = true;
        this._SpaceNotEnough = value;
      }
    }

    /// <summary>
    /// Fills SpaceNotEnough from field 1 when it is a string; all other input is skipped.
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
              // Only the String wire type is accepted for this field.
              if (field.Type == TType.String)
              {
                SpaceNotEnough = iprot.ReadString();
              }
              else
              {
                // A field 1 of the wrong type leaves SpaceNotEnough untouched.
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
    /// Writes SpaceNotEnough at ID 1 when it is set and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushSpaceNotEnough_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Both conditions must hold; if either fails, no field is sent.
        if (SpaceNotEnough != null && __isset.SpaceNotEnough) {
          field.Name = "SpaceNotEnough";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SpaceNotEnough);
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
    /// Null and empty values print alike.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushSpaceNotEnough_args(");
      __sb.Append("SpaceNotEnough: ");
      __sb.Append(SpaceNotEnough);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushSpaceNotEnough.
  /// </summary>
  [Serializable]
  public class PushSpaceNotEnough_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes the PushSpaceNotEnough reply without keeping anything.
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
            // All fields are skipped by type until Stop.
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
    /// Writes an empty reply struct.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushSpaceNotEnough_result");
        oprot.WriteStructBegin(struc);
        // Stop is always written so the reader's loop can end.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushSpaceNotEnough_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushIllegalFileModified.
  /// </summary>
  [Serializable]
  public class PushIllegalFileModified_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The IllegalFileModified value as a string; null until assigned.
    /// </summary>
    private string _IllegalFileModified;

    /// <summary>
    /// Set flag for IllegalFileModified.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IllegalFileModified;
    }

    /// <summary>
    /// Assigning through the property updates both __isset and the value.
    /// </summary>
    public string IllegalFileModified
    {
      get
      {
        return _IllegalFileModified;
      }
      set
      {
        // Marks the field as set on every assignment, null or not.
        __isset.IllegalFileModified = true;
        this._IllegalFileModified = value;
      }
    }

    /// <summary>
    /// Example: input with field 1 as the string "x" and field 3 as an integer leaves
    /// IllegalFileModified = "x", and field 3 is skipped.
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
              // A field 1 whose type is not String is skipped rather than converted.
              if (field.Type == TType.String)
              {
                IllegalFileModified = iprot.ReadString();
              }
              else
              {
                // Reads past the rejected value so the next field header is read correctly.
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
    /// Writes IllegalFileModified at ID 1 when it is set and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIllegalFileModified_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // A value that was never assigned, or was set to null, produces no field.
        if (IllegalFileModified != null && __isset.IllegalFileModified) {
          field.Name = "IllegalFileModified";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IllegalFileModified);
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
    /// Prints the value as is; null shows as nothing.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIllegalFileModified_args(");
      __sb.Append("IllegalFileModified: ");
      __sb.Append(IllegalFileModified);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushIllegalFileModified.
  /// </summary>
  [Serializable]
  public class PushIllegalFileModified_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Skips every field of this reply, since it carries none.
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
            // Every ID is handled here by skipping.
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
    /// Writes a reply with no fields.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIllegalFileModified_result");
        oprot.WriteStructBegin(struc);
        // Terminates the struct for the reader.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIllegalFileModified_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushIsLogout.
  /// </summary>
  [Serializable]
  public class PushIsLogout_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The IsLogout value, carried as a string, not a bool.
    /// </summary>
    private string _IsLogout;

    /// <summary>
    /// Assignment flag for IsLogout.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IsLogout;
    }

    /// <summary>
    /// The setter is the only path in this class that marks IsLogout as set.
    /// </summary>
    public string IsLogout
    {
      get
      {
        return _IsLogout;
      }
      set
      {
        // Set before the value is stored; both happen on every assignment.
        __isset.IsLogout = true;
        this._IsLogout = value;
      }
    }

    /// <summary>
    /// Reads field 1 as a string into IsLogout and skips the rest; values already held are kept
    /// when field 1 is missing.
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
              // A bool or integer at ID 1 fails this test and is skipped.
              if (field.Type == TType.String)
              {
                IsLogout = iprot.ReadString();
              }
              else
              {
                // The skipped value does not touch IsLogout or its flag.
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
    /// Writes IsLogout at ID 1 when it is assigned and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsLogout_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // An empty string is sent; only null or an unassigned field is left out.
        if (IsLogout != null && __isset.IsLogout) {
          field.Name = "IsLogout";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IsLogout);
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
    /// Example: IsLogout = "true" prints "PushIsLogout_args(IsLogout: true)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsLogout_args(");
      __sb.Append("IsLogout: ");
      __sb.Append(IsLogout);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushIsLogout.
  /// </summary>
  [Serializable]
  public class PushIsLogout_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Reads past the PushIsLogout reply, keeping nothing.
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
            // The default branch catches every field ID.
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
    /// Writes an empty reply.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsLogout_result");
        oprot.WriteStructBegin(struc);
        // Stop is written unconditionally.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsLogout_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushIsQuit.
  /// </summary>
  [Serializable]
  public class PushIsQuit_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The IsQuit value as a string; null until set.
    /// </summary>
    private string _IsQuit;

    /// <summary>
    /// Whether IsQuit was assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IsQuit;
    }

    /// <summary>
    /// Assigning through this property keeps __isset.IsQuit in step with the value.
    /// </summary>
    public string IsQuit
    {
      get
      {
        return _IsQuit;
      }
      set
      {
        // Every assignment sets the flag, null included.
        __isset.IsQuit = true;
        this._IsQuit = value;
      }
    }

    /// <summary>
    /// Reads field 1 into IsQuit when it is a string; unknown IDs and mismatched types are skipped.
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
              // The ID alone is not enough; the wire type must also be String.
              if (field.Type == TType.String)
              {
                IsQuit = iprot.ReadString();
              }
              else
              {
                // The rejected value is consumed and dropped.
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
    /// Writes IsQuit at ID 1 when it is set and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsQuit_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Nothing is sent for a fresh instance or after a null assignment.
        if (IsQuit != null && __isset.IsQuit) {
          field.Name = "IsQuit";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IsQuit);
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
    /// Null prints as an empty value after the colon.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsQuit_args(");
      __sb.Append("IsQuit: ");
      __sb.Append(IsQuit);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushIsQuit.
  /// </summary>
  [Serializable]
  public class PushIsQuit_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes the PushIsQuit reply, skipping every field.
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
            // No field is defined, so every ID is skipped.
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
    /// Writes the reply with no fields.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsQuit_result");
        oprot.WriteStructBegin(struc);
        // Ends the struct for the reader.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsQuit_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushSpaceReleased.
  /// </summary>
  [Serializable]
  public class PushSpaceReleased_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The SpaceReleased value as a string; null until assigned.
    /// </summary>
    private string _SpaceReleased;

    /// <summary>
    /// Set flag for SpaceReleased.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool SpaceReleased;
    }

    /// <summary>
    /// Read assigns through this property, so a value read from the wire is also marked as set.
    /// </summary>
    public string SpaceReleased
    {
      get
      {
        return _SpaceReleased;
      }
      set
      {
        // Marks SpaceReleased as set on every assignment.
        __isset.SpaceReleased = true;
        this._SpaceReleased = value;
      }
    }

    /// <summary>
    /// Fills SpaceReleased from a string field 1. If the input repeats that field, the last copy is
    /// kept.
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
              // Only TType.String is accepted for ID 1.
              if (field.Type == TType.String)
              {
                SpaceReleased = iprot.ReadString();
              }
              else
              {
                // A wrong-typed field 1 is skipped, leaving the earlier value in place.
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
    /// Writes SpaceReleased at ID 1 when it is assigned and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushSpaceReleased_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The null test stops a set-but-null value from reaching WriteString.
        if (SpaceReleased != null && __isset.SpaceReleased) {
          field.Name = "SpaceReleased";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SpaceReleased);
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
    /// Shows the SpaceReleased text unchanged.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushSpaceReleased_args(");
      __sb.Append("SpaceReleased: ");
      __sb.Append(SpaceReleased);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushSpaceReleased.
  /// </summary>
  [Serializable]
  public class PushSpaceReleased_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Reads past the PushSpaceReleased reply without keeping fields.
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
            // Skips any field, whatever its ID or type.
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
    /// Writes the empty reply.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushSpaceReleased_result");
        oprot.WriteStructBegin(struc);
        // Stop is always written.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushSpaceReleased_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushIsLogin.
  /// </summary>
  [Serializable]
  public class PushIsLogin_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The IsLogin value, carried as a string.
    /// </summary>
    private string _IsLogin;

    /// <summary>
    /// Assignment flag for IsLogin.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IsLogin;
    }

    /// <summary>
    /// Assigning through the property is what lets Write send the value.
    /// </summary>
    public string IsLogin
    {
      get
      {
        return _IsLogin;
      }
      set
      {
        // The flag is set on every assignment, including null.
        __isset.IsLogin = true;
        this._IsLogin = value;
      }
    }

    /// <summary>
    /// Reads a string field 1 into IsLogin and skips all other fields.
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
              // Field 1 of any type other than String is skipped.
              if (field.Type == TType.String)
              {
                IsLogin = iprot.ReadString();
              }
              else
              {
                // The skipped value leaves IsLogin unchanged.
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
    /// Writes IsLogin at ID 1 when it is set and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsLogin_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The two checks separate "never assigned" and "assigned null", and neither case is sent.
        if (IsLogin != null && __isset.IsLogin) {
          field.Name = "IsLogin";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IsLogin);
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
    /// Null and empty values both print with nothing after the colon.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsLogin_args(");
      __sb.Append("IsLogin: ");
      __sb.Append(IsLogin);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushIsLogin.
  /// </summary>
  [Serializable]
  public class PushIsLogin_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes the PushIsLogin reply.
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
            // Every field is skipped, since none is defined.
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
    /// Writes a reply with no fields.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsLogin_result");
        oprot.WriteStructBegin(struc);
        // Closes the struct unconditionally.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsLogin_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushIsSwitchOpen.
  /// </summary>
  [Serializable]
  public class PushIsSwitchOpen_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The IsSwitchOpen value as a string, not a bool.
    /// </summary>
    private string _IsSwitchOpen;

    /// <summary>
    /// Whether IsSwitchOpen has been assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IsSwitchOpen;
    }

    /// <summary>
    /// Read and Write both go through this property.
    /// </summary>
    public string IsSwitchOpen
    {
      get
      {
        return _IsSwitchOpen;
      }
      set
      {
        // Marks the field as set on every assignment.
        __isset.IsSwitchOpen = true;
        this._IsSwitchOpen = value;
      }
    }

    /// <summary>
    /// Reads field 1 into IsSwitchOpen when it is a string; extra or mismatched fields are skipped,
    /// so the reader accepts input with more fields.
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
              // The value is kept only for the String wire type.
              if (field.Type == TType.String)
              {
                IsSwitchOpen = iprot.ReadString();
              }
              else
              {
                // Rejected values are consumed so reading stays aligned.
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
    /// Writes IsSwitchOpen at ID 1 when it is assigned and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsSwitchOpen_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Unassigned or null values are left out of the message.
        if (IsSwitchOpen != null && __isset.IsSwitchOpen) {
          field.Name = "IsSwitchOpen";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IsSwitchOpen);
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
    /// Example: IsSwitchOpen = "1" prints "PushIsSwitchOpen_args(IsSwitchOpen: 1)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsSwitchOpen_args(");
      __sb.Append("IsSwitchOpen: ");
      __sb.Append(IsSwitchOpen);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushIsSwitchOpen.
  /// </summary>
  [Serializable]
  public class PushIsSwitchOpen_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Reads past the PushIsSwitchOpen reply.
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
            // Each field is skipped by its type.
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
    /// Writes the empty reply.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsSwitchOpen_result");
        oprot.WriteStructBegin(struc);
        // Stop is always written.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsSwitchOpen_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushIsSwitchClosed.
  /// </summary>
  [Serializable]
  public class PushIsSwitchClosed_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The IsSwitchClosed value, carried as a string.
    /// </summary>
    private string _IsSwitchClosed;

    /// <summary>
    /// Assignment flag for IsSwitchClosed.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IsSwitchClosed;
    }

    /// <summary>
    /// Assigning through this property updates the flag as well as the value.
    /// </summary>
    public string IsSwitchClosed
    {
      get
      {
        return _IsSwitchClosed;
      }
      set
      {
        // Set on every assignment, null included.
        __isset.IsSwitchClosed = true;
        this._IsSwitchClosed = value;
      }
    }

    /// <summary>
    /// Fills IsSwitchClosed from a string field 1; any other field is skipped.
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
              // A non-string type at ID 1 is skipped rather than converted.
              if (field.Type == TType.String)
              {
                IsSwitchClosed = iprot.ReadString();
              }
              else
              {
                // Consumes the value so the next field header can be read.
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
    /// Writes IsSwitchClosed at ID 1 when it is set and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsSwitchClosed_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Only an assigned, non-null value reaches the wire.
        if (IsSwitchClosed != null && __isset.IsSwitchClosed) {
          field.Name = "IsSwitchClosed";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IsSwitchClosed);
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
    /// Prints the value as it is held; null shows as nothing.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsSwitchClosed_args(");
      __sb.Append("IsSwitchClosed: ");
      __sb.Append(IsSwitchClosed);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushIsSwitchClosed.
  /// </summary>
  [Serializable]
  public class PushIsSwitchClosed_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes the PushIsSwitchClosed reply, keeping nothing.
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
            // Every ID is skipped.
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
    /// Writes a reply with no fields.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushIsSwitchClosed_result");
        oprot.WriteStructBegin(struc);
        // Ends the struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushIsSwitchClosed_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushSyncCompleted.
  /// </summary>
  [Serializable]
  public class PushSyncCompleted_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The SyncCompleted value as a string; null until assigned.
    /// </summary>
    private string _SyncCompleted;

    /// <summary>
    /// Whether SyncCompleted has been assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool SyncCompleted;
    }

    /// <summary>
    /// The setter keeps __isset.SyncCompleted in step with the value.
    /// </summary>
    public string SyncCompleted
    {
      get
      {
        return _SyncCompleted;
      }
      set
      {
        // Marks SyncCompleted as set on every assignment.
        __isset.SyncCompleted = true;
        this._SyncCompleted = value;
      }
    }

    /// <summary>
    /// Reads a string field 1 into SyncCompleted. Reusing the instance keeps the old value when
    /// field 1 is absent.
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
              // Only the String wire type is accepted.
              if (field.Type == TType.String)
              {
                SyncCompleted = iprot.ReadString();
              }
              else
              {
                // A mismatched field 1 is skipped without touching SyncCompleted.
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
    /// Writes SyncCompleted at ID 1 when it is set and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushSyncCompleted_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Nothing is sent for a value that was never assigned or was set to null.
        if (SyncCompleted != null && __isset.SyncCompleted) {
          field.Name = "SyncCompleted";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SyncCompleted);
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
    /// Prints SyncCompleted as it is held.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushSyncCompleted_args(");
      __sb.Append("SyncCompleted: ");
      __sb.Append(SyncCompleted);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushSyncCompleted.
  /// </summary>
  [Serializable]
  public class PushSyncCompleted_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Reads past the PushSyncCompleted reply.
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
            // All fields are skipped.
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
    /// Writes an empty reply.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushSyncCompleted_result");
        oprot.WriteStructBegin(struc);
        // Stop is written every time.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushSyncCompleted_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushMessage.
  /// </summary>
  [Serializable]
  public class PushMessage_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The message id as a string; null until assigned.
    /// </summary>
    private string _Id;

    /// <summary>
    /// Whether Id has been assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Id;
    }

    /// <summary>
    /// This property is the value of field 1; it is separate from TField.ID, which is the field
    /// number on the wire.
    /// </summary>
    public string Id
    {
      get
      {
        return _Id;
      }
      set
      {
        // Every assignment marks Id as set.
        __isset.Id = true;
        this._Id = value;
      }
    }

    /// <summary>
    /// Reads field 1 as a string into Id and skips everything else.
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
              // Only a string-typed field 1 is accepted.
              if (field.Type == TType.String)
              {
                Id = iprot.ReadString();
              }
              else
              {
                // A wrong-typed field 1 is consumed and dropped.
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
    /// Writes Id at field number 1 when it is set and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushMessage_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // An empty id is sent; a null or unassigned one is not.
        if (Id != null && __isset.Id) {
          field.Name = "Id";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Id);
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
    /// Example: Id = "7" prints "PushMessage_args(Id: 7)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushMessage_args(");
      __sb.Append("Id: ");
      __sb.Append(Id);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushMessage.
  /// </summary>
  [Serializable]
  public class PushMessage_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Reads past the PushMessage reply without keeping fields.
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
            // Any field ID is skipped here.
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
    /// Writes a reply with no fields.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushMessage_result");
        oprot.WriteStructBegin(struc);
        // Stop closes the struct unconditionally.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushMessage_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of CSharpCallCppSyncStatue.
  /// </summary>
  [Serializable]
  public class CSharpCallCppSyncStatue_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The SyncStatue flag, false until assigned.
    /// </summary>
    private bool _SyncStatue;

    /// <summary>
    /// For a bool, __isset is the only way to tell an unassigned false from an assigned false.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool SyncStatue;
    }

    /// <summary>
    /// Assigning through this property is what makes Write send the value.
    /// </summary>
    public bool SyncStatue
    {
      get
      {
        return _SyncStatue;
      }
      set
      {
        // Marks the field as set even when the value assigned is false.
        __isset.SyncStatue = true;
        this._SyncStatue = value;
      }
    }

    /// <summary>
    /// Reads field 1 as a bool into SyncStatue; other fields and types are skipped.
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
              // Requires TType.Bool; a string or integer at ID 1 is skipped.
              if (field.Type == TType.Bool)
              {
                SyncStatue = iprot.ReadBool();
              }
              else
              {
                // A skipped value leaves SyncStatue at its current value.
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
    /// Writes SyncStatue at ID 1 when it has been assigned, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CSharpCallCppSyncStatue_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // A bool needs no null test, so only the set flag decides: an assigned false is sent, an
        // unassigned false is not.
        if (__isset.SyncStatue) {
          field.Name = "SyncStatue";
          field.Type = TType.Bool;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          // WriteBool sends the current value, true or false.
          oprot.WriteBool(SyncStatue);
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
    /// Prints True or False. An unassigned field also prints False, so check __isset to tell the
    /// two apart.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CSharpCallCppSyncStatue_args(");
      __sb.Append("SyncStatue: ");
      __sb.Append(SyncStatue);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of CSharpCallCppSyncStatue.
  /// </summary>
  [Serializable]
  public class CSharpCallCppSyncStatue_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes the CSharpCallCppSyncStatue reply.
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
            // No fields are defined, so every ID is skipped.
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
    /// Writes the empty reply.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CSharpCallCppSyncStatue_result");
        oprot.WriteStructBegin(struc);
        // Stop is always written.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CSharpCallCppSyncStatue_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of CppCallCSharpSyncComplete.
  /// </summary>
  [Serializable]
  public class CppCallCSharpSyncComplete_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The SyncComplete flag, false until assigned.
    /// </summary>
    private bool _SyncComplete;

    /// <summary>
    /// Separates an assigned false from the default false.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool SyncComplete;
    }

    /// <summary>
    /// Assigning through the property sets __isset.SyncComplete.
    /// </summary>
    public bool SyncComplete
    {
      get
      {
        return _SyncComplete;
      }
      set
      {
        // The flag is set whatever bool is assigned.
        __isset.SyncComplete = true;
        this._SyncComplete = value;
      }
    }

    /// <summary>
    /// Reads a bool field 1 into SyncComplete. If field 1 is missing, the flag stays unset on a
    /// fresh instance, and Write then sends nothing.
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
              // Only TType.Bool is accepted at ID 1.
              if (field.Type == TType.Bool)
              {
                SyncComplete = iprot.ReadBool();
              }
              else
              {
                // Other types are consumed and ignored.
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
    /// Writes SyncComplete at ID 1 once it has been assigned, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CppCallCSharpSyncComplete_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The set flag alone decides; false is sent when it was assigned.
        if (__isset.SyncComplete) {
          field.Name = "SyncComplete";
          field.Type = TType.Bool;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(SyncComplete);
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
    /// Example: an assigned true prints "CppCallCSharpSyncComplete_args(SyncComplete: True)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CppCallCSharpSyncComplete_args(");
      __sb.Append("SyncComplete: ");
      __sb.Append(SyncComplete);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of CppCallCSharpSyncComplete.
  /// </summary>
  [Serializable]
  public class CppCallCSharpSyncComplete_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes the CppCallCSharpSyncComplete reply.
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
            // Every field is skipped.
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
    /// Writes a reply with no fields.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CppCallCSharpSyncComplete_result");
        oprot.WriteStructBegin(struc);
        // Stop closes the struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CppCallCSharpSyncComplete_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of CppCallCSharpUploadTask.
  /// </summary>
  [Serializable]
  public class CppCallCSharpUploadTask_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The IsHasUploadTask flag, false until assigned.
    /// </summary>
    private bool _IsHasUploadTask;

    /// <summary>
    /// Tells an assigned value from the default false.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IsHasUploadTask;
    }

    /// <summary>
    /// Assigning through this property records the value as set.
    /// </summary>
    public bool IsHasUploadTask
    {
      get
      {
        return _IsHasUploadTask;
      }
      set
      {
        // Set on every assignment, true or false.
        __isset.IsHasUploadTask = true;
        this._IsHasUploadTask = value;
      }
    }

    /// <summary>
    /// Reads a bool field 1 into IsHasUploadTask and skips every other field.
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
              // A non-bool type at ID 1 is skipped.
              if (field.Type == TType.Bool)
              {
                IsHasUploadTask = iprot.ReadBool();
              }
              else
              {
                // The skipped value leaves IsHasUploadTask unchanged.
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
    /// Writes IsHasUploadTask at ID 1 when it has been assigned, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CppCallCSharpUploadTask_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Without an assignment, no field is sent, even though the value reads as false.
        if (__isset.IsHasUploadTask) {
          field.Name = "IsHasUploadTask";
          field.Type = TType.Bool;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(IsHasUploadTask);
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
    /// Prints True or False whether or not the field was assigned.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CppCallCSharpUploadTask_args(");
      __sb.Append("IsHasUploadTask: ");
      __sb.Append(IsHasUploadTask);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of CppCallCSharpUploadTask.
  /// </summary>
  [Serializable]
  public class CppCallCSharpUploadTask_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes the CppCallCSharpUploadTask reply.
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
            // All IDs are skipped.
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
    /// Writes the empty reply.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CppCallCSharpUploadTask_result");
        oprot.WriteStructBegin(struc);
        // Stop is always written.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CppCallCSharpUploadTask_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of CppCallCSharpDownloadTask.
  /// </summary>
  [Serializable]
  public class CppCallCSharpDownloadTask_args : TBase, TAbstractBase
  {
    /// <summary>
    /// Uses the field name IsHasUploadTask, with the same name, ID and type as in
    /// CppCallCSharpUploadTask_args.
    /// </summary>
    private bool _IsHasUploadTask;

    /// <summary>
    /// Assignment flag for IsHasUploadTask in this struct.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IsHasUploadTask;
    }

    /// <summary>
    /// Assigning through this property records the value as set.
    /// </summary>
    public bool IsHasUploadTask
    {
      get
      {
        return _IsHasUploadTask;
      }
      set
      {
        // Marks the field as set for any assigned bool.
        __isset.IsHasUploadTask = true;
        this._IsHasUploadTask = value;
      }
    }

    /// <summary>
    /// Reads a bool field 1 into IsHasUploadTask and skips the rest.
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
              // Only TType.Bool is kept at ID 1.
              if (field.Type == TType.Bool)
              {
                IsHasUploadTask = iprot.ReadBool();
              }
              else
              {
                // A wrong-typed value is consumed without effect.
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
    /// Writes IsHasUploadTask at ID 1 when it has been assigned, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CppCallCSharpDownloadTask_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.IsHasUploadTask) {
          // The binary and compact protocols send only the ID and type, so this field goes on the
          // wire exactly like the one in CppCallCSharpUploadTask_args.
          field.Name = "IsHasUploadTask";
          field.Type = TType.Bool;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(IsHasUploadTask);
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
    /// Prints the value under the label IsHasUploadTask.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CppCallCSharpDownloadTask_args(");
      __sb.Append("IsHasUploadTask: ");
      __sb.Append(IsHasUploadTask);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of CppCallCSharpDownloadTask.
  /// </summary>
  [Serializable]
  public class CppCallCSharpDownloadTask_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes the CppCallCSharpDownloadTask reply.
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
            // Every field is skipped.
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
    /// Writes a reply with no fields.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CppCallCSharpDownloadTask_result");
        oprot.WriteStructBegin(struc);
        // Stop closes the struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CppCallCSharpDownloadTask_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of CSharpCallCppLogout.
  /// </summary>
  [Serializable]
  public class CSharpCallCppLogout_args : TBase, TAbstractBase
  {

    /// <summary>
    /// The logout call takes no arguments, so every field read is skipped.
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
            // Every ID lands here.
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
    /// Writes an empty argument struct: only the framing and Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CSharpCallCppLogout_args");
        oprot.WriteStructBegin(struc);
        // Stop is the only content of this struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CSharpCallCppLogout_args(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of CSharpCallCppLogout; Success holds the returned bool.
  /// </summary>
  [Serializable]
  public class CSharpCallCppLogout_result : TBase, TAbstractBase
  {
    /// <summary>
    /// The bool returned by CSharpCallCppLogout; false until assigned.
    /// </summary>
    private bool _Success;

    /// <summary>
    /// Tracks whether Success was filled in.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      /// <summary>
      /// Named in lower case as success, unlike the other flags; the setter and Write both use this
      /// name.
      /// </summary>
      public bool success;
    }

    /// <summary>
    /// Assigning through Success sets __isset.success.
    /// </summary>
    public bool Success
    {
      get
      {
        return _Success;
      }
      set
      {
        // Marks the result as present even when it is false.
        __isset.success = true;
        this._Success = value;
      }
    }

    /// <summary>
    /// Reads the returned value from field 0 and skips every other field.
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
            // ID 0 is the slot Thrift uses for a method's return value.
            case 0:
              // The return value is kept only if it arrives as a bool.
              if (field.Type == TType.Bool)
              {
                Success = iprot.ReadBool();
              }
              else
              {
                // A mismatched type leaves Success false and unset on a fresh instance.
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
    /// Writes Success at ID 0 when it is set, then Stop; an unset result carries no value.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("CSharpCallCppLogout_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // A false result is still written once it has been assigned.
        if (__isset.success) {
          field.Name = "Success";
          field.Type = TType.Bool;
          // Must match the case 0 label in Read.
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
    /// Example: after a true result it prints "CSharpCallCppLogout_result(Success: True)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CSharpCallCppLogout_result(");
      __sb.Append("Success: ");
      __sb.Append(Success);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushDeviceToken.
  /// </summary>
  [Serializable]
  public class PushDeviceToken_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The DeviceToken text; null until assigned.
    /// </summary>
    private string _DeviceToken;

    /// <summary>
    /// Whether DeviceToken has been assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool DeviceToken;
    }

    /// <summary>
    /// Read and Write both use this property, so the flag follows every assignment.
    /// </summary>
    public string DeviceToken
    {
      get
      {
        return _DeviceToken;
      }
      set
      {
        // Set even for null, which Write then still leaves out.
        __isset.DeviceToken = true;
        this._DeviceToken = value;
      }
    }

    /// <summary>
    /// Reads a string field 1 into DeviceToken; anything else is skipped.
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
              // Only the String wire type is accepted for the value.
              if (field.Type == TType.String)
              {
                DeviceToken = iprot.ReadString();
              }
              else
              {
                // A wrong-typed field 1 is consumed without changing DeviceToken.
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
    /// Writes DeviceToken at ID 1 when it is set and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushDeviceToken_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // An empty token is sent; a null or unassigned one is not.
        if (DeviceToken != null && __isset.DeviceToken) {
          field.Name = "DeviceToken";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(DeviceToken);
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
    /// Includes the DeviceToken text exactly as it is held.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushDeviceToken_args(");
      __sb.Append("DeviceToken: ");
      __sb.Append(DeviceToken);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushDeviceToken.
  /// </summary>
  [Serializable]
  public class PushDeviceToken_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes the PushDeviceToken reply.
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
            // Every field is skipped.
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
    /// Writes the empty reply.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushDeviceToken_result");
        oprot.WriteStructBegin(struc);
        // Stop is written unconditionally.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushDeviceToken_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushLogSwitch.
  /// </summary>
  [Serializable]
  public class PushLogSwitch_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The IsLogSwitchOn flag, false until assigned.
    /// </summary>
    private bool _IsLogSwitchOn;

    /// <summary>
    /// Separates an assigned false from the default.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool IsLogSwitchOn;
    }

    /// <summary>
    /// Assigning through the property marks IsLogSwitchOn as set.
    /// </summary>
    public bool IsLogSwitchOn
    {
      get
      {
        return _IsLogSwitchOn;
      }
      set
      {
        // Set for any assigned bool.
        __isset.IsLogSwitchOn = true;
        this._IsLogSwitchOn = value;
      }
    }

    /// <summary>
    /// Reads a bool field 1 into IsLogSwitchOn and skips the rest.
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
              // A non-bool type at ID 1 is skipped.
              if (field.Type == TType.Bool)
              {
                IsLogSwitchOn = iprot.ReadBool();
              }
              else
              {
                // The rejected value leaves IsLogSwitchOn unchanged.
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
    /// Writes IsLogSwitchOn at ID 1 once it has been assigned, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushLogSwitch_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Only the set flag decides, so an assigned false turns into an explicit false on the
        // wire.
        if (__isset.IsLogSwitchOn) {
          field.Name = "IsLogSwitchOn";
          field.Type = TType.Bool;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(IsLogSwitchOn);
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
    /// An unassigned field prints False, just like an assigned false.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushLogSwitch_args(");
      __sb.Append("IsLogSwitchOn: ");
      __sb.Append(IsLogSwitchOn);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Reply of PushLogSwitch.
  /// </summary>
  [Serializable]
  public class PushLogSwitch_result : TBase, TAbstractBase
  {

    /// <summary>
    /// Consumes the PushLogSwitch reply.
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
            // All fields are skipped.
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
    /// Writes a reply with no fields.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushLogSwitch_result");
        oprot.WriteStructBegin(struc);
        // Stop closes the struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Returns fixed text.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushLogSwitch_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }
  /// <summary>
  /// Arguments of PushOMChanged.
  /// </summary>
  [Serializable]
  public class PushOMChanged_args : TBase, TAbstractBase
  {
    /// <summary>
    /// The OMConfigData text, passed along without parsing; null until assigned.
    /// </summary>
    private string _OMConfigData;

    /// <summary>
    /// Whether OMConfigData has been assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool OMConfigData;
    }

    /// <summary>
    /// Assigning through this property updates the flag and the value together.
    /// </summary>
    public string OMConfigData
    {
      get
      {
        return _OMConfigData;
      }
      set
      {
        // Every assignment marks the field as set, null included.
        __isset.OMConfigData = true;
        this._OMConfigData = value;
      }
    }

    /// <summary>
    /// Reads a string field 1 into OMConfigData and skips every other field.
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
              // Only the String wire type is accepted for ID 1.
              if (field.Type == TType.String)
              {
                OMConfigData = iprot.ReadString();
              }
              else
              {
                // A wrong-typed value is consumed and dropped.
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
    /// Writes OMConfigData at ID 1 when it is set and non-null, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushOMChanged_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The text is sent whole, whatever its length; only null or an unassigned value is left
        // out.
        if (OMConfigData != null && __isset.OMConfigData) {
          field.Name = "OMConfigData";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(OMConfigData);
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
    /// Prints the whole OMConfigData text after the label.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PushOMChanged_args(");
      __sb.Append("OMConfigData: ");
      __sb.Append(OMConfigData);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
