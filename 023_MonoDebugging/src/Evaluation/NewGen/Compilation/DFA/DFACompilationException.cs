using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA
{
  /// <summary>The rewritten class did not compile, even after the fixer's rewriting.</summary>
  public class DFACompilationException : Exception
  {
    /// <summary>
    /// The message lists only error-severity diagnostics, one per line, while Diagnostics keeps all
    /// of them, warnings included; Trees holds the compiled syntax trees, so the failing source can
    /// be inspected.
    /// </summary>
    public DFACompilationException(ImmutableArray<Diagnostic> diagnostics, IList<SyntaxTree> trees)
      : base("Execution prediction could not compile the class:\n" +
             string.Join("\n", diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error)))
    {
      Diagnostics = diagnostics;
      Trees = trees;
    }

    public ImmutableArray<Diagnostic> Diagnostics { get; }
    public IList<SyntaxTree> Trees { get; }
  }
}
