namespace Mono.Debugging.Client.MixedMode
{
  /// <summary>
  /// Gives the session's mixed-mode host, or null when mixed mode is off.
  /// </summary>
  public interface IMixedModeHostProvider
  {
    IMixedModeHost GetHost();
  }
}
