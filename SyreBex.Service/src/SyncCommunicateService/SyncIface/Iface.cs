namespace SyncCommunicateService.SyncIface
{
  /// <summary>
  /// The service interface the generated Client implements; its methods are those of ISync.
  /// </summary>
  public interface Iface : ISync
  {
  }
}
