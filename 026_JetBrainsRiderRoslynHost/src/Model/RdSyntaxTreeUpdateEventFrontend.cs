/*
 * Syntax tree event for an updated node, sent through SyntaxTreeUpdates.
 */
namespace JetBrains.Rider.Model
{
  public sealed record RdSyntaxTreeUpdateEventFrontend(int NodeId, RdRoslynSyntaxItemFrontend? Node) : RdRoslynSyntaxTreeEventFrontend(NodeId, Node);
}
