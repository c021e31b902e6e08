using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation
{
  /// <summary>
  /// An expression that did not compile: the compiler's message and the assemblies it missed, which the
  /// evaluator may load into the debuggee before it tries again.
  /// </summary>
  public class FailedResult : ICompilationResult
  {
    public FailedResult(string message, IReadOnlyCollection<AssemblyIdentity> missingAssemblies = null)
    {
      Message = message;
      MissingAssemblies = missingAssemblies ?? Array.Empty<AssemblyIdentity>();
    }

    public string Message { get; }
    public IReadOnlyCollection<AssemblyIdentity> MissingAssemblies { get; }
  }
}
