// Stands in for which diagnostics the worker computes for an analysis run.
namespace JetBrains.Roslyn.Host.Integration.Analyzers;

public enum AnalyzersKind
{
  UpToDateDiagnostics,
  Enc,
  EncAndUpToDateDiagnostics
}
