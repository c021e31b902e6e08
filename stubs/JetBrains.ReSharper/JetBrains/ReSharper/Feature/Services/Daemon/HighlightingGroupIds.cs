// Stands in for the IDE's groups of highlightings, each a type named in the highlighting's registration.

namespace JetBrains.ReSharper.Feature.Services.Daemon;

public static class HighlightingGroupIds
{
  public sealed class CodeInsights
  {
  }
}
