namespace Mono.Debugging.Client
{
  /// <summary>
  /// Data a line breakpoint carries for an engine or feature, found again by its type.
  /// </summary>
  public interface IBreakpointAdditionalData
  {
  }
}
