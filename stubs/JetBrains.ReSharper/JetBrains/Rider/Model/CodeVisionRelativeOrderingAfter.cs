// Stands in for the IDE's protocol model of a code-vision provider placed after another.

namespace JetBrains.Rider.Model;

public sealed class CodeVisionRelativeOrderingAfter : CodeVisionRelativeOrdering
{
  public CodeVisionRelativeOrderingAfter(string id) => Id = id;

  public string Id { get; }
}
