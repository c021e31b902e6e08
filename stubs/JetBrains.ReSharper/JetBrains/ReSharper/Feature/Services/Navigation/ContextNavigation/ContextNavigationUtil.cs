// Stands in for the IDE's helper that finds the syntax node at the caret of a user action's context.
using JetBrains.Application.DataContext;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

public static class ContextNavigationUtil
{
  public static readonly DataConstant<ITreeNode> SELECTED_TREE_NODE = new("SELECTED_TREE_NODE");

  /// <summary>The node at the caret or its nearest parent of the given kind; null when there is none.</summary>
  public static T? GetSelectedTreeNode<T>(IDataContext context) where T : class, ITreeNode
  {
    for (var node = context.GetData(SELECTED_TREE_NODE); node != null; node = node.Parent)
      if (node is T found)
        return found;
    return null;
  }
}
