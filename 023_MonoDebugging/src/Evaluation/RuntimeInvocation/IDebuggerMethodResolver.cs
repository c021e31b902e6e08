namespace Mono.Debugging.Evaluation.RuntimeInvocation
{
  /// <summary>
  /// Finds the debuggee's methods that evaluations call at run time; an engine's resolver keeps what it found per
  /// application domain until the domain's assemblies change.
  /// </summary>
  public interface IDebuggerMethodResolver
  {
  }
}
