namespace Mono.Debugging.Client.MixedMode
{
  /// <summary>
  /// The native side of a mixed-mode session, given by the engine for the debuggee's runtime.
  /// </summary>
  public interface IMixedModeHost
  {
  }
}
