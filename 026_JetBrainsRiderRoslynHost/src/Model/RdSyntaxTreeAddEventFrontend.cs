/*
 * Syntax tree event for an added node, sent through SyntaxTreeUpdates.
 */
namespace JetBrains.Rider.Model
{
  public sealed record RdSyntaxTreeAddEventFrontend(int NodeId, RdRoslynSyntaxItemFrontend? Node) : RdRoslynSyntaxTreeEventFrontend(NodeId, Node);
}
