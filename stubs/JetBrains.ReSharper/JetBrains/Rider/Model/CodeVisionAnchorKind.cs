// Stands in for the IDE's protocol model of where code-vision entries are anchored.

namespace JetBrains.Rider.Model;

public enum CodeVisionAnchorKind
{
  Default
}
