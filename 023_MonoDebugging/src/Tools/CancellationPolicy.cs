/*
 * Chooses when a cancellation applies: when the session continues or when the debugger exits.
 */
namespace Mono.Debugging.Tools
{
  public enum CancellationPolicy
  {
    OnSessionContinue,
    OnDebuggerExit
  }
}
