// Stands in for the IDE's rules for highlightings over the same range.

namespace JetBrains.ReSharper.Feature.Services.Daemon;

public enum OverlapResolveKind
{
  NONE
}
