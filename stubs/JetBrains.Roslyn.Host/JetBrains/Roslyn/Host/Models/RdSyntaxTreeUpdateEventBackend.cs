// Stands in for the worker's event that a node was updated.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdSyntaxTreeUpdateEventBackend(int NodeId, RdRoslynSyntaxItemBackend? Node) : RdRoslynSyntaxTreeEventBackend(NodeId, Node);
