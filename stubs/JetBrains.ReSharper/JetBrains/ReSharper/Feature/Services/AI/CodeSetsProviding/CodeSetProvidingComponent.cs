// Stands in for the IDE AI assistant's component that joins the code graph node factories of all languages.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

[ShellComponent]
public class CodeSetProvidingComponent
{
  public CodeSetProvidingComponent(IEnumerable<ICodeSetNodesFactory> factories) => CodeSetNodesFactory = new JoinedFactory(factories.ToList());

  public ICodeSetNodesFactory CodeSetNodesFactory { get; }

  private sealed class JoinedFactory(IReadOnlyList<ICodeSetNodesFactory> factories) : ICodeSetNodesFactory
  {
    public CodeSetNode? CreateGraphNode(ITreeNode treeNode, CodeSetsGraph graph) =>
      factories.Select(factory => factory.CreateGraphNode(treeNode, graph)).FirstOrDefault(node => node != null);

    public bool CanCreateGraphNode(ITreeNode treeNode) => factories.Any(factory => factory.CanCreateGraphNode(treeNode));
  }
}
