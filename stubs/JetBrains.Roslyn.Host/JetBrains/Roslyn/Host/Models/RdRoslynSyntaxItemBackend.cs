// Stands in for one node or token of a syntax tree as the worker sends it.
using System.Collections.Generic;

namespace JetBrains.Roslyn.Host.Models;

public sealed record RdRoslynSyntaxItemBackend(List<int> PathToNode, string Type, string Kind, bool IsToken, RdSpanBackendModel Span, string Data,
  RdRoslynSyntaxNodeAdditionalDataBackend? AdditionalData);
