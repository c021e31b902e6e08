/*
 * One node or token of the syntax tree viewer, located by index path and span.
 */
using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  public sealed record RdRoslynSyntaxItemFrontend(List<int> PathToNode, string Type, string Kind, bool IsToken, RdSpanFrontendModel Span, string Data,
    RdRoslynSyntaxNodeAdditionalDataFrontend? AdditionalData);
}
