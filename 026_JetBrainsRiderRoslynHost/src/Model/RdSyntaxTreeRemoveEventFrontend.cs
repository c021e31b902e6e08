/*
 * Syntax tree event for a removed node, sent through SyntaxTreeUpdates.
 */
namespace JetBrains.Rider.Model
{
  public sealed record RdSyntaxTreeRemoveEventFrontend(int NodeId, RdRoslynSyntaxItemFrontend? Node) : RdRoslynSyntaxTreeEventFrontend(NodeId, Node);
}
