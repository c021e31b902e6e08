// Stands in for the IDE's syntax tree node of an HTML tag.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.Html.Tree;

public interface IHtmlTag : ITreeNode
{
}
