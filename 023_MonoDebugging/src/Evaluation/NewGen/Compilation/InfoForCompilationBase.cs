namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  /// <summary>
  /// What an expression is compiled against: the method or type it is evaluated in.
  /// </summary>
  public abstract class InfoForCompilationBase
  {
  }
}
