// Stands in for the IDE's collector of problems for its problems view.
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.ProjectModel.Features.Diagnostics;

public interface IDiagnosticCollector
{
  /// <summary>Shows the diagnostics for as long as the lifetime lives.</summary>
  void Collect(Lifetime lifetime, IReadOnlyList<Diagnostic> diagnostics);
}
