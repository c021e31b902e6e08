// Stands in for the worker library's tracker of the diagnostics each analyzer reference can report, per project and target framework.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Roslyn.Host.Models;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.Roslyn.Host.Core.Analyzers;

public interface IRoslynDiagnosticsTrackerFacade
{
  void ViewDiagnostics(Lifetime lifetime, Action<Lifetime, IReadOnlyList<UpdatedDiagnostic>> handler);

  public sealed record UpdatedDiagnostic(IProject Project, TargetFrameworkId TargetFrameworkId, RdAnalyzerReference AnalyzerReference, IReadOnlyList<RoslynDiagnostic> Diagnostics);
}
