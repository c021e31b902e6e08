// Stands in for the IDE AI assistant's direction of the code graph's edges to follow.

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

[System.Flags]
public enum EdgeDirection
{
  Bidirectional,
  Body = 1,
  Callers = 2,
  Callees = 4,
}
