// Stands in for the IDE's syntax tree node: its parent, children, language and text.
using System.Collections.Generic;

namespace JetBrains.ReSharper.Psi.Tree;

public interface ITreeNode
{
  ITreeNode? Parent { get; }

  IReadOnlyList<ITreeNode> Children();

  PsiLanguageType Language { get; }

  string GetText();

  /// <summary>
  /// The node's start in the text of its file.
  /// </summary>
  TreeOffset GetTreeStartOffset();
}
