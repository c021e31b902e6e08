// Stands in for the IDE's syntax tree node of a Razor code block or expression (after @).
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.Razor.Tree;

public interface IRazorCode : ITreeNode
{
}
