// Stands in for everything the worker shows about one node.
using System.Collections.Generic;

namespace JetBrains.Roslyn.Host.Models;

public sealed record RdSyntaxTreeNodeDataBackend(List<RdPairBackendModel> Fields, List<RdPairBackendModel> Properties, List<RdPairBackendModel> Methods,
  string NodeType, string NodeKind);
