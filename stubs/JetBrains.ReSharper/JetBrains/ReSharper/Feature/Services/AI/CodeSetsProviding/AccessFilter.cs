// Stands in for the IDE AI assistant's filter of a node's children by accessibility.

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public enum AccessFilter
{
  All,
}
