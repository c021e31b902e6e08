// Stands in for the worker's event that a file's tree was parsed anew: its version and root.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdSyntaxTreeNewVersionEventBackend(int TreeVersion, int NodeId, RdRoslynSyntaxItemBackend? Node) : RdRoslynSyntaxTreeEventBackend(NodeId, Node);
