namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>The session options that decide whether external code is debugged as written.</summary>
  public interface IDebuggerSessionOptions
  {
    bool EnableExternalSourceDebug { get; }

    bool DeOptimizeMethodsOnStepInAndMethodsWithBreakpoints { get; }
  }
}
