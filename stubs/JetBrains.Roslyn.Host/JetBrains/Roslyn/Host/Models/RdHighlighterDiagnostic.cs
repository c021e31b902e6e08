// Stands in for the Roslyn worker's model: a reported diagnostic, whether it is an edit-and-continue one, and its title.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdHighlighterDiagnostic(RdDiagnosticHighlighterKey Key, bool IsEnc, string Title);
