using System.Collections.Generic;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// An expression of a breakpoint's condition or trace, with the namespace imports and assemblies of the
  /// place it was written in, so that it compiles there as it would in the source.
  /// </summary>
  public class EvaluationExpression
  {
    public EvaluationExpression(string expression, IReadOnlyList<string> importsList = null, IReadOnlyList<string> assemblyInfos = null)
    {
      Expression = expression;
      ImportsList = importsList ?? new string[0];
      AssemblyInfos = assemblyInfos ?? new string[0];
    }

    public string Expression { get; }
    public IReadOnlyList<string> ImportsList { get; }
    public IReadOnlyList<string> AssemblyInfos { get; }

    public override string ToString() => Expression;

    public static implicit operator EvaluationExpression(string expression) => new EvaluationExpression(expression);
  }
}
