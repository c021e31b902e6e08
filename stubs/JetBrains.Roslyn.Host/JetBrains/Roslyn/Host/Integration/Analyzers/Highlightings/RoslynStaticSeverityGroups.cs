// Stands in for the worker library's groups of Roslyn highlightings in the IDE's inspection settings.

namespace JetBrains.Roslyn.Host.Integration.Analyzers.Highlightings;

public static class RoslynStaticSeverityGroups
{
  public sealed class RoslynAnalyzers
  {
  }
}
