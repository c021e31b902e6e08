// Stands in for the IDE's syntax tree of one file.
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Psi.Modules;

namespace JetBrains.ReSharper.Psi.Tree;

public interface IFile : ITreeNode
{
  /// <summary>
  /// Null for a tree parsed from text alone.
  /// </summary>
  IPsiSourceFile? SourceFile { get; }

  IPsiModule? PsiModule { get; }

  TreeTextRange Translate(DocumentRange documentRange);

  /// <summary>
  /// The token that holds the offset; null at the end of the text.
  /// </summary>
  ITokenNode? FindTokenAt(TreeOffset offset);
}
