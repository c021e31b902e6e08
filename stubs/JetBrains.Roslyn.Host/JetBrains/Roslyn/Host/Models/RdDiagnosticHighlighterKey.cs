// Stands in for the Roslyn worker's model: what identifies a diagnostic.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdDiagnosticHighlighterKey(string DiagnosticId);
