/*
 * Base of the syntax tree events sent through SyntaxTreeUpdates, naming a node.
 */
namespace JetBrains.Rider.Model
{
  public abstract record RdRoslynSyntaxTreeEventFrontend(int NodeId, RdRoslynSyntaxItemFrontend? Node);
}
