// Stands in for the worker model's request for one node's data: the node's child-index path in a file's tree.
using System.Collections.Generic;

namespace JetBrains.Roslyn.Host.Models;

public sealed record RdNodeAndFilePathsBackend(List<int> NodePath, string FilePath);
