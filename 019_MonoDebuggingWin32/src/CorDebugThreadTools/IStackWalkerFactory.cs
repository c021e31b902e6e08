namespace Mono.Debugging.Win32.CorDebugThreadTools
{
  /// <summary>Gives the stack walker for a session's kind.</summary>
  public interface IStackWalkerFactory
  {
    ICorStackWalker CreateStackWalker(StackWalkerType type);
  }
}
