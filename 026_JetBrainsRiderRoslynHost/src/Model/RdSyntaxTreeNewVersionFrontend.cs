/*
 * Syntax tree event carrying a new tree version along with its node.
 */
namespace JetBrains.Rider.Model
{
  public sealed record RdSyntaxTreeNewVersionFrontend(int TreeVersion, int NodeId, RdRoslynSyntaxItemFrontend? Node) : RdRoslynSyntaxTreeEventFrontend(NodeId, Node);
}
