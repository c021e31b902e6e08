namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// An engine's own request behind a bound break event; equal when they wrap the same request, so an
  /// event the engine reports finds its break event.
  /// </summary>
  public interface IDebuggerBreakEvent
  {
  }
}
