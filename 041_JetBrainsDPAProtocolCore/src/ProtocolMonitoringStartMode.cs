namespace JetBrains.DPA.Protocol.Core
{
  /// <summary>
  /// Controls whether monitoring starts always, only when debugging, or never; a mini dump is read, not monitored.
  /// </summary>
  public enum ProtocolMonitoringStartMode
  {
    Always,
    OnDebug,
    Disabled,
    MiniDump
  }
}
