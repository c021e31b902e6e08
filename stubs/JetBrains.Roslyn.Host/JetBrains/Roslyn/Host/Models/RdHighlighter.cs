// Stands in for the Roslyn worker's model: a diagnostic to highlight, with its text.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdHighlighter(RdHighlighterDiagnostic Diagnostic, string Text);
