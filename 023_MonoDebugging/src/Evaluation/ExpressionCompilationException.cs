using JetBrains.Util;
using Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// The expression did not compile; the failed result goes along with the error presentation under
  /// <see cref="CompilationException"/>.
  /// </summary>
  public class ExpressionCompilationException : EvaluatorException
  {
    public static readonly Key<FailedResult> CompilationException = new Key<FailedResult>("ExpressionCompilationException");

    public ExpressionCompilationException(FailedResult result) : base(result.Message)
    {
      Result = result;
    }

    public FailedResult Result { get; }
  }
}
