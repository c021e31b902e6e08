// Stands in for the IDE's syntax tree element: a node knowing its parent; its offset is the length of the text before it.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;

public abstract class TreeElement : ITreeNode
{
  protected TreeElement(PsiLanguageType language) => Language = language;

  public ITreeNode? Parent { get; internal set; }

  public virtual IReadOnlyList<ITreeNode> Children() => Array.Empty<ITreeNode>();

  public PsiLanguageType Language { get; }

  public abstract string GetText();

  public TreeOffset GetTreeStartOffset() => Parent == null
    ? new TreeOffset(0)
    : Parent.GetTreeStartOffset() + Parent.Children().TakeWhile(child => child != this).Sum(child => child.GetText().Length);

  public override string ToString() => $"{GetType().Name} \"{GetText()}\"";
}
