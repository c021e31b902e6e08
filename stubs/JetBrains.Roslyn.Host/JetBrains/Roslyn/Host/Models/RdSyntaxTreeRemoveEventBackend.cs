// Stands in for the worker's event that a node was removed.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdSyntaxTreeRemoveEventBackend(int NodeId, RdRoslynSyntaxItemBackend? Node) : RdRoslynSyntaxTreeEventBackend(NodeId, Node);
