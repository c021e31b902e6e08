namespace DPA.Core.Settings
{
  /// <summary>
  /// When monitoring starts, in the protocol's order (always, only under the debugger, never, a mini dump):
  /// StartWithoutDebugging leaves a process started without the debugger unmonitored.
  /// </summary>
  public enum MonitoringStartMode
  {
    Active,
    StartWithoutDebugging,
    Disabled,
    MiniDump
  }
}
