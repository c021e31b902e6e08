namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// A break event bound into one module of the debuggee; DebuggerBreakEvent is null when the engine has no
  /// request of its own for it.
  /// </summary>
  public interface IBindingBreakEvent<TModule>
  {
    IDebuggerBreakEvent DebuggerBreakEvent { get; }
    bool IsInternalBreakEvent { get; }
    bool Enabled { get; set; }
    bool Equals(IBindingBreakEvent<TModule> bindingBreakEvent);
    bool ModuleEquals(TModule module);
  }
}
