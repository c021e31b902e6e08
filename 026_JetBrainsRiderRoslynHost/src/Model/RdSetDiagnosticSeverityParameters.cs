using JetBrains.Roslyn.Common.Models;

namespace JetBrains.Rider.Model
{
  /// <summary>The severity the user picked in the frontend for a diagnostic id.</summary>
  public sealed record RdSetDiagnosticSeverityParameters(string DiagnosticId, RdRoslynSeverity Severity);
}
