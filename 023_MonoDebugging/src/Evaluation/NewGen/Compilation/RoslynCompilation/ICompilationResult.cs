namespace Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation
{
  /// <summary>
  /// What compiling an expression gave: a <see cref="SuccessResult"/> or a <see cref="FailedResult"/>.
  /// </summary>
  public interface ICompilationResult
  {
  }
}
