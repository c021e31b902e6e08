// Stands in for the IDE AI assistant's factory of code graph nodes for the syntax tree nodes of some languages.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public interface ICodeSetNodesFactory
{
  CodeSetNode? CreateGraphNode(ITreeNode treeNode, CodeSetsGraph graph);

  bool CanCreateGraphNode(ITreeNode treeNode);
}
