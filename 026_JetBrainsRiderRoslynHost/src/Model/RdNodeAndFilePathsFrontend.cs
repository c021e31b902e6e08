/*
 * Request for GetSyntaxNodeData: a node's index path and its file.
 */
using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  public sealed record RdNodeAndFilePathsFrontend(List<int> NodePath, string FilePath);
}
