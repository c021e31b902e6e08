using System.Collections.Generic;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation
{
  /// <summary>
  /// An expression compiled into a static method of a type in an in-memory assembly, with the format
  /// specifiers written after it (", nq", ", raw" ...).
  /// </summary>
  public class SuccessResult : ICompilationResult
  {
    public SuccessResult(byte[] assembly, string typeName, string methodName, IReadOnlyCollection<string> formatSpecifiers)
    {
      Assembly = assembly;
      TypeName = typeName;
      MethodName = methodName;
      FormatSpecifiers = formatSpecifiers;
    }

    public byte[] Assembly { get; }
    public string TypeName { get; }
    public string MethodName { get; }
    public IReadOnlyCollection<string> FormatSpecifiers { get; }
  }
}
