namespace DPA.Core.Session
{
  /// <summary>
  /// Indicates DPA mode for particular execution.
  /// It can be managed by checkbox (main control point) or by explicit set on command line
  /// </summary>
  public enum DpaMode
  {
    /// <summary>
    /// Realtime analysis is expected. DPA can choose not to instrumental run if profiling is supported by runtime
    /// </summary>
    Auto = 2,

    /// <summary>
    /// Realtime analysis is expected. Instrumental run is forced even if profiling is supported by runtime
    /// </summary>
    Enabled = 1,

    /// <summary>
    /// Realtime analysis is disabled. Only data processing and analyzing is available.
    /// </summary>
    Disabled = 0,
  }
}
