// Stands in for the IDE AI assistant's mark printed into a prompt's code at a syntax node.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public interface IGraphPrintingMarker
{
  ITreeNode Node { get; }

  string Text { get; }

  /// <summary>Printed before the node's text, else after it.</summary>
  bool BeforeNode { get; }
}
