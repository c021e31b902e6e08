using JetBrains.Annotations;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.DotTrace.Ide.Core.Listeners;

namespace JetBrains.DotTrace.Ide.Core.Component
{
  /// <summary>
  /// Folds or unfolds the calls under a call tree node, and gives the node the
  /// focus-next-important-call action starts from.
  /// </summary>
  public class NodeFoldingModifier : IFocusNextImportantCallProvider
  {
    private NodeFoldingModifier(ICallTreeNodeViewModel node) => Node = node;

    public ICallTreeNodeViewModel Node { get; }

    /// <summary>
    /// Null for a node on the path above the shown root: its calls are the shown tree itself.
    /// </summary>
    [CanBeNull]
    public static NodeFoldingModifier ForNode([NotNull] ICallTreeNodeViewModel node) => node.IsPrefixNode ? null : new NodeFoldingModifier(node);
  }
}
