// Stands in for the IDE's problems view, which is not rebuilt: collected problems are logged while their lifetime lives.
using System.Collections.Generic;
using JetBrains.Application.Parts;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;

namespace JetBrains.ProjectModel.Features.Diagnostics;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class DiagnosticCollector : IDiagnosticCollector
{
  public void Collect(Lifetime lifetime, IReadOnlyList<Diagnostic> diagnostics)
  {
    foreach (var diagnostic in diagnostics)
      Log.GetLog<DiagnosticCollector>().Warn($"{diagnostic.Subsystem}: {diagnostic.Title}: {diagnostic.PresentableText}");
  }
}
