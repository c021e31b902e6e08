namespace Mono.Debugging.Client
{
  /// <summary>
  /// The user's say in what the debugger does on its own, asked through the user interface.
  /// </summary>
  public interface IInteractiveBehaviourHandler
  {
    /// <summary>Whether to stop at a breakpoint whose condition could not be evaluated (with this message).</summary>
    bool StopOnFailedConditionalBreakpoint(string message);
  }
}
