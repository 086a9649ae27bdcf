/*
 * Thrift serialization for a result struct that carries no fields, so it only frames an empty
 * struct on the wire.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;
using Thrift.Server;

namespace SyncCommunicateService.Client {
  [Serializable]
  public class PushOMChanged_result : TBase {
    /// <summary>
    /// Every incoming field is skipped by its type until the Stop marker, so a peer that sends
    /// extra fields is still read without error.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        iprot.ReadStructBegin();
        while (true)
        {
          TField field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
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

    public void Write(Thrift.Protocol.TProtocol oprot) {
      // Depth is raised before writing and lowered in finally, keeping the protocol's recursion
      // count balanced even when a write throws.
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PushOMChanged_result");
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
      StringBuilder __sb = new StringBuilder("PushOMChanged_result(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
