// Stands in for the IDE's syntax tree element with children; its text is theirs.
using System.Collections.Generic;
using System.Linq;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;

public class CompositeElement : TreeElement
{
  private readonly List<TreeElement> myChildren = new();

  public CompositeElement(PsiLanguageType language) : base(language)
  {
  }

  public override IReadOnlyList<ITreeNode> Children() => myChildren;

  public void AddChild(TreeElement child)
  {
    child.Parent = this;
    myChildren.Add(child);
  }

  public override string GetText() => string.Concat(myChildren.Select(child => child.GetText()));
}
