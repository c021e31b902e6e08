// Stands in for a change of the syntax tree the worker shows: the node it concerns.
namespace JetBrains.Roslyn.Host.Models;

public abstract record RdRoslynSyntaxTreeEventBackend(int NodeId, RdRoslynSyntaxItemBackend? Node);
