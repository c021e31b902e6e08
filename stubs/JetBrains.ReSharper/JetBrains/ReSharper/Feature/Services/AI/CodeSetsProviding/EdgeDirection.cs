// Stands in for the IDE AI assistant's direction of the code graph's edges to follow.

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public enum EdgeDirection
{
  Bidirectional,
}
