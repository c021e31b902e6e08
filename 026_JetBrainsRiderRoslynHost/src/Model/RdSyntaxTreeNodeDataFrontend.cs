/*
 * A node's fields, properties and methods as pairs, with its type and kind.
 */
using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  public sealed record RdSyntaxTreeNodeDataFrontend(List<RdPairFrontendModel> Fields, List<RdPairFrontendModel> Properties, List<RdPairFrontendModel> Methods,
    string NodeType, string NodeKind);
}
