// Stands in for the Roslyn worker's model: an analyzer assembly a project references.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdAnalyzerReference(string Path);
