namespace JetBrains.DPA.Protocol.Core
{
  /// <summary>
  /// Controls whether monitoring starts always, only when debugging, or never.
  /// </summary>
  public enum ProtocolMonitoringStartMode
  {
    Always,
    OnDebug,
    Disabled
  }
}
