// Stands in for a node's place in its file, in zero-based lines and columns.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdSpanBackendModel(int StartLine, int StartColumn, int EndLine, int EndColumn);
