// Stands in for the IDE AI assistant's scope of the code graph's search: Containing also goes out to the nodes that contain a node.

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public enum SearchScope
{
  Containing,
}
