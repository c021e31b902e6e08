/*
 * Logs the outcome of a Roslyn emit: success at trace level, failure as a warning with each error
 * diagnostic on its own tab-indented line.
 */
using System.Linq;
using JetBrains.Util;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Emit;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation
{
  public static class EmitResultEx
  {
    /// <summary>Logs whether the compilation named by <paramref name="what"/> succeeded, with its errors.</summary>
    public static void LogCompilationResult(this EmitResult result, ILogger logger, string what)
    {
      if (result.Success)
      {
        JetBrains.Diagnostics.LogEx.WhenTrace(logger)?.Log($"{what}: succeeded");
        return;
      }
      // Warning and info diagnostics are left out; only Error severity reaches the message.
      var errors = result.Diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error).Select(x => x.ToString());
      JetBrains.Diagnostics.LogEx.Warn(logger, $"{what}: failed\n\t{string.Join("\n\t", errors)}");
    }
  }
}
