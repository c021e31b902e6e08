namespace Mono.Debugging.Client.MixedMode
{
  /// <summary>
  /// The debugger worker's switch for debugging managed and native code together.
  /// </summary>
  public interface IMixedModeDebuggerWorkerOptions
  {
    bool RunInMixedMode { get; }
  }
}
