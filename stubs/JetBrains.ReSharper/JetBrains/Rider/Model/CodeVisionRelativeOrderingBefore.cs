// Stands in for the IDE's protocol model of a code-vision provider placed before another.

namespace JetBrains.Rider.Model;

public sealed class CodeVisionRelativeOrderingBefore : CodeVisionRelativeOrdering
{
  public CodeVisionRelativeOrderingBefore(string id) => Id = id;

  public string Id { get; }
}
