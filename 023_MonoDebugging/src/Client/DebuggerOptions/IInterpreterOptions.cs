namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// What the IL interpreter may do while it evaluates.
  /// </summary>
  public interface IInterpreterOptions
  {
    /// <summary>Calls to the execution-prediction helper methods are run by the interpreter's hooks.</summary>
    bool Hook_DFAHelperMethods { get; }
  }
}
