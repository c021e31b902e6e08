// Stands in for the worker's event that a node was added.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdSyntaxTreeAddEventBackend(int NodeId, RdRoslynSyntaxItemBackend? Node) : RdRoslynSyntaxTreeEventBackend(NodeId, Node);
