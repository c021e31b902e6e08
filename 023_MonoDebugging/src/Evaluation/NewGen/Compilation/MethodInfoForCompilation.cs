namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  /// <summary>
  /// An expression compiled in the context of a method of the debuggee.
  /// </summary>
  public class MethodInfoForCompilation : InfoForCompilationBase
  {
  }
}
