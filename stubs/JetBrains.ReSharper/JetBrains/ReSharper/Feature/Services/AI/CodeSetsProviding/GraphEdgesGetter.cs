// Stands in for the IDE AI assistant's choice of code graph edges to follow: direction, depth and scope.

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public sealed record GraphEdgesGetter(EdgeDirection Direction, int Depth, SearchScope Scope)
{
  public static GraphEdgesGetter CreateFiltering(EdgeDirection direction, int depth, SearchScope scope) => new(direction, depth, scope);
}
